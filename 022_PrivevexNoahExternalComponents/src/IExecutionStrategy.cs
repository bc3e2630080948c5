/*
 * Contract pairing a CommandBehaviorBinding with an Execute taking an untyped parameter.
 */
using System;

namespace Privevex.Noah.ExternalComponents
{
    public interface IExecutionStrategy
    {
        CommandBehaviorBinding Behavior { get; set; }
        void Execute(Object parameter);
    }
    

}

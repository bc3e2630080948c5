/*
 * Freezable WPF collection of BehaviorBinding items that adds no members of its own.
 */
using System.Windows;

namespace Privevex.Noah.ExternalComponents
{
    public class BehaviorBindingCollection : FreezableCollection<BehaviorBinding>
    {
    }
}

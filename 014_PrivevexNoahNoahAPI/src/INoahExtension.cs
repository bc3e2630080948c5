/*
 * Defines a contract for extensions that implementers can start and stop.
 */
namespace Privevex.Noah.NoahAPI
{
    public interface INoahExtension
    {
        void Start();
        void Stop();
    }  
}

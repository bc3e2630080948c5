namespace Privevex.Noah.ClientIF
{
    /// <summary>
    /// The client engine as its host sees it; ClientApp.Start hands it out.
    /// </summary>
    public interface INoahClient
    {
    }
}

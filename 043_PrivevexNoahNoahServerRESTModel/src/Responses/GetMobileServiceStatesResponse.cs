namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class GetMobileServiceStatesResponse
    {
        public bool RunInternetService { get; set; }

        public bool RunLocalService { get; set; }
    }
}

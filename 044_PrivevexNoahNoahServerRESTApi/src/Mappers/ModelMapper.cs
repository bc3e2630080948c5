using AutoMapper;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Mappers
{
    /// <summary>
    /// Maps the REST models to the server's models and back. A pair of types maps only once a
    /// map for it is configured here; any other pair throws AutoMapper's missing-map error.
    /// </summary>
    public static class ModelMapper
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            // A dashboard alert becomes one rule row: the rule itself and its first subscriber.
            cfg.CreateMap<DashboardAlert, NoahMicroServiceRule>()
                .ForMember(d => d.Task, o => o.MapFrom(s => new NoahMicroServiceTask { Guid = s.AlertId, Name = s.Name, Category = s.Category, Outdated = s.Outdated }))
                .ForMember(d => d.Subscriber, o => o.MapFrom(s => s.SubscriberUrls != null && s.SubscriberUrls.Count > 0 ? new NoahMicroServiceSubscriber { SubscribeUrl = s.SubscriberUrls[0] } : null));
        }).CreateMapper();

        public static TDestination Map<TSource, TDestination>(TSource source)
        {
            return mapper.Map<TSource, TDestination>(source);
        }
    }
}

using AutoMapper;
using Privevex.Noah.NoahServerRESTModel;
using Action = Privevex.Noah.NoahServerRESTModel.Action;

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
            // The actions routes: the data manager's actions, fast views and unbound actions as the
            // REST models carry them, and back for a put.
            cfg.CreateMap<NoahDataObjects.Action, Action>().ReverseMap();
            cfg.CreateMap<NoahDataObjects.FastView, FastView>().ReverseMap();
            cfg.CreateMap<NoahDataObjects.UnBoundAction, UnBoundAction>().ReverseMap();
            // The patients routes: the data manager's patients, sessions and patient setups as the
            // REST models carry them, and back for a put (the ids are the data objects' fields).
            cfg.CreateMap<NoahDataObjects.Patient, Patient>()
                .ForMember(d => d.PatientID, o => o.MapFrom(s => s.m_intN_PatientID))
                .ReverseMap()
                .ForMember(d => d.m_intN_PatientID, o => o.MapFrom(s => s.PatientID));
            cfg.CreateMap<NoahDataObjects.Session, Session>()
                .ForMember(d => d.SessionID, o => o.MapFrom(s => s.m_intN_SessionID))
                .ForMember(d => d.PatientID, o => o.MapFrom(s => s.m_intN_PatientID))
                .ReverseMap()
                .ForMember(d => d.m_intN_SessionID, o => o.MapFrom(s => s.SessionID))
                .ForMember(d => d.m_intN_PatientID, o => o.MapFrom(s => s.PatientID));
            cfg.CreateMap<NoahServerLib.PatientSetup, PatientSetup>();
            // The manufacturers routes and the mobile apps.
            cfg.CreateMap<NoahGlobalObjects.Manufacturer, NoahServerRESTModel.Manufacturer>();
            cfg.CreateMap<NoahDataObjects.ManufacturerSetup, ManufacturerSetup>().ReverseMap();
            cfg.CreateMap<NoahDataObjects.MobileApp, global::Common.MobileApp.MobileApp>();
        }).CreateMapper();

        public static TDestination Map<TSource, TDestination>(TSource source)
        {
            return mapper.Map<TSource, TDestination>(source);
        }
    }
}

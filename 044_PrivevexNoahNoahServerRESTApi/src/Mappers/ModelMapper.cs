using AutoMapper;

namespace Privevex.Noah.NoahServerRESTApi.Mappers
{
    /// <summary>
    /// Maps the REST models to the server's models and back. A pair of types maps only once a
    /// map for it is configured here; any other pair throws AutoMapper's missing-map error.
    /// </summary>
    public static class ModelMapper
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg => { }).CreateMapper();

        public static TDestination Map<TSource, TDestination>(TSource source)
        {
            return mapper.Map<TSource, TDestination>(source);
        }
    }
}

using Mapster;

namespace Miralio.Prime.Core.Helpers
{
    /// <summary>
    /// Maps objects from one type to another, through Mapster
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Create the map from the source type to the destination type
        /// </summary>
        public static void CreateMap<TSource, TDestination>()
        {
            TypeAdapterConfig<TSource, TDestination>.NewConfig();
        }

        /// <summary>
        /// Map the source to a new object of the destination type
        /// </summary>
        public static TDestination Map<TSource, TDestination>(TSource source)
        {
            return source.Adapt<TSource, TDestination>();
        }
    }
}

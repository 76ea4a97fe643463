namespace SyreTor.Mapping
{
    using System;

    /// <summary>
    /// This interface represents a low-level object mapper.
    /// You should implement this interface if you are going to create
    /// your own object mapper.
    /// </summary>
    public interface IMapper
    {

        /// <summary>
        /// Maps a source object to a target object using
        /// an especific mapping configuration.
        /// </summary>
        /// <typeparam name="FROM">Type of object to retrieve data from.</typeparam>
        /// <typeparam name="TO">Type of object to assign data to.</typeparam>
        /// <param name="source">Object to retrieve data from.</param>
        /// <returns>Mapped object.</returns>
        TO Map<FROM, TO>(FROM source);

        /// <summary>
        /// Maps a source object to a target object using
        /// an especific mapping configuration.
        /// </summary>
        /// <typeparam name="FROM">Type of object to retrieve data from.</typeparam>
        /// <typeparam name="TO">Type of object to assign data to.</typeparam>
        /// <param name="source">Object to retrieve data from.</param>
        /// <param name="destination">Object to assign data to.</param>
        /// <returns>Mapped object.</returns>
        TO Map<FROM, TO>(FROM source, TO destination);

        /// <summary>
        /// Maps a source object to a target object using
        /// an especific mapping configuration.
        /// </summary>
        /// <param name="source">Object to retrieve data from.</param>
        /// <param name="sourceType">Type of source object.</param>
        /// <param name="targetType">Type of target object.</param>
        /// <returns>Mapped object.</returns>
        object MapDangerous(object source, Type sourceType, Type targetType);
    }


    /// <summary>
    /// Specify what are the properties of the source type that
    /// will be mapped to the destination type.
    /// </summary>
    public enum MappingScope
    {
        /// <summary>
        /// Only simple typed source properties will be mapped.
        /// </summary>
        SimpleTypes = 0,
    }


    /// <summary>
    /// Specifies which strategy the mappping engine will take for mapping objects.
    /// </summary>
    public enum MappingStrategy
    {
        /// <summary>
        /// Source properties and fields are always matched by-name against
        /// the destination properties and fields.
        /// </summary>
        MatchNames = 0,
    }
}

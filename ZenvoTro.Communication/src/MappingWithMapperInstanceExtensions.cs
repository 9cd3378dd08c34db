/*
 * Fluent AutoMapper wrappers written as mapper.Map(x).To<T>() and mapper.MapAll(items).To<T>().
 * The first call captures the mapper and the source, and To picks the target type and performs the
 * mapping.
 */
using AutoMapper;
using ZenvoTro.Communication.DTO;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenvoTro.Communication
{
    public static class MappingWithMapperInstanceExtensions
    {
        public static MapFrom<TFrom> Map<TFrom>(this IMapper mapper, TFrom source)
        {
            return new MapFrom<TFrom>(mapper, source);
        }

        public static MapAllFrom<TFrom> MapAll<TFrom>(this IMapper mapper, IEnumerable<TFrom> source)
        {
            return new MapAllFrom<TFrom>(mapper, source);
        }

        public static MapAllFrom<TFrom> MapAll<TFrom>(this IMapper mapper, CollectionDTO<TFrom> source)
            where TFrom : IDTO
        {
            // Unwraps the DTO collection and maps only its Items.
            return new MapAllFrom<TFrom>(mapper, source.Items);
        }

        public class MapFrom<TFrom>
        {
            private readonly IMapper _mapper;
            private readonly TFrom _source;

            public MapFrom(IMapper mapper, TFrom source)
            {
                _mapper = mapper;
                _source = source;
            }

            public TTo To<TTo>()
            {
                return _mapper.Map<TTo>(_source);
            }

            /// <summary>
            /// Maps onto the given instance and returns what AutoMapper returns for it.
            /// </summary>
            public TTo To<TTo>(TTo existing)
            {
                return _mapper.Map(_source, existing);
            }
        }

        public class MapAllFrom<TFrom>
        {
            private readonly IMapper _mapper;
            /// <summary>
            /// The sequence is stored as given and is enumerated only when To runs.
            /// </summary>
            private readonly IEnumerable<TFrom> _source;

            public MapAllFrom(IMapper mapper, IEnumerable<TFrom> source)
            {
                _mapper = mapper;
                _source = source;
            }

            public IReadOnlyList<TTo> To<TTo>()
            {
                // Asks AutoMapper for a ReadOnlyCollection<TTo>, so an element mapping from TFrom
                // to TTo must be configured.
                return _mapper.Map<ReadOnlyCollection<TTo>>(_source);
            }
        }
    }
}

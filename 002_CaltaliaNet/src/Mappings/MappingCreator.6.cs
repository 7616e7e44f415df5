using System;

using AutoMapper;

using Autofac;

namespace Caltalia.NET.Mappings
{
    public static class MappingCreator
    {
        /// <summary>
        /// Each call builds a new configuration and mapper, so callers should share one instance
        /// rather than call this per mapping.
        /// </summary>
        public static IMapper CreateMapping()
        {     
            return new Mapper(new MapperConfiguration(c =>
            {
// LastChanged is ignored, so it is never filled from the server and keeps whatever the destination
// already holds.
c.CreateMap<Caltalia.NET.WebHelpers.DTO.ClassPreferenceDTO,Caltalia.NET.Domain.ClassPreference>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey)).ForMember(dest => dest.PersonalColour, m => m.MapFrom(source => source.PersonalColour)).ForMember(dest => dest.LastChanged, m => m.Ignore());
// The source spells PersonalColor while the record spells PersonalColour; this explicit member map
// bridges the two names.
c.CreateMap<Caltalia.NET.WebHelpers.DTO.GroupDTO,Caltalia.NET.Domain.Group>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.PersonalColour, m => m.MapFrom(source => source.PersonalColor)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));
c.CreateMap<Caltalia.NET.WebHelpers.DTO.GroupMemberDTO,Caltalia.NET.Domain.GroupMember>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.UserGuid, m => m.MapFrom(source => source.UserGuid)).ForMember(dest => dest.Rights, m => m.MapFrom(source => source.Rights)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.Target, m => m.MapFrom(source => source.Target)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));
// Group and GroupModel differ in the same colour spelling, so the screen model needs its own
// explicit map rather than name matching.
c.CreateMap<Caltalia.NET.Domain.Group,Caltalia.NET.ViewModels.GroupModel>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.PersonalColour, m => m.MapFrom(source => source.PersonalColor)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));
}));
        }
    }
}

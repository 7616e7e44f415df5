/*
 * Declares one asynchronous call that returns EventDTO records for a range given by a start and an
 * end DateTime.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface ITimetableWebHelper
    {
        Task<EventDTO[]> FetchAsync(DateTime start, DateTime end);
    }
}

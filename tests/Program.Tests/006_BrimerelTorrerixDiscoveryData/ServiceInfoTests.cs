using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.DomainResources;
using Brimerel.Torrerix.Discovery.Data.Entities;
using Brimerel.Torrerix.Discovery.Data.Shared;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.F006
{
    public class ServiceInfoTests
    {
        [Fact]
        public void HostComesFromTheAddress()
        {
            var info = new ServiceInfo { Address = "http://pc12.lab.local:8080/x" };
            Assert.Equal("pc12.lab.local", info.UriHost);
            Assert.Equal("PC12", info.Host);
            Assert.Equal("", new ServiceInfo().Host);
            Assert.Equal("", new ServiceInfo { Address = "relative/path" }.UriHost);
        }

        [Fact]
        public void LastUpdatedIsReadFromServiceData()
        {
            var info = new ServiceInfo { ServiceData = "<Service><State><LastUpdated>2026-03-04T05:06:07+00:00</LastUpdated></State></Service>" };
            Assert.Equal(new DateTimeOffset(2026, 3, 4, 5, 6, 7, TimeSpan.Zero), info.LastUpdated);
            info.ServiceData = "<Service><LastUpdated>2026-04-01T00:00:00+00:00</LastUpdated></Service>";
            Assert.Equal(new DateTimeOffset(2026, 4, 1, 0, 0, 0, TimeSpan.Zero), info.LastUpdated);
            Assert.Null(ServiceInfo.GetLastUpdateFromServiceData("<Service><LastUpdated>"));
            Assert.Null(ServiceInfo.GetLastUpdateFromServiceData(null));
            Assert.Null(new ServiceInfo { ServiceData = "<Service/>" }.LastUpdated);
        }

        [Fact]
        public void PublishResponseListsEachStatus()
        {
            var response = new PublishResponse
            {
                PublishStatuses = new List<PublishStatus>
                {
                    new PublishStatus { ServiceType = ServiceType.DataServer, IsSuccessful = true },
                    new PublishStatus { ServiceType = ServiceType.Instrument, IsSuccessful = false, Exception = new InvalidOperationException("no route") },
                }
            };
            Assert.Equal("[Service: DataServer] - [Status: successful], [Service: Instrument] - [Status: failed: no route]", response.ToString());
            Assert.Equal(typeof(PublishResponse).FullName, new PublishResponse().ToString());
        }

        [Fact]
        public void DerivedValuesAreNotSerialized()
        {
            string json = JsonConvert.SerializeObject(new ServiceInfo { Address = "http://pc12.lab.local/x", Name = "Server" });
            Assert.Contains("\"Address\":\"http://pc12.lab.local/x\"", json);
            Assert.Contains("\"HasPoorlySpecifiedHost\"", json);
            Assert.DoesNotContain("Host\":\"", json);
        }
    }
}

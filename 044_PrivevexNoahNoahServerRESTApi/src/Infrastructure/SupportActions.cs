using System;
using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Manufacturers, their setups and the micro service rules behind the dashboard alerts.
    /// </summary>
    public class SupportActions
    {
        public List<Manufacturer> GetManufactures()
        {
            throw new NotImplementedException();
        }

        public void SetupManufacturers(ManufacturerSetup[] setups, Guid connectionGuid)
        {
            throw new NotImplementedException();
        }

        public List<ManufacturerSetup> GetManufacturerSetup(int manufacturerId, string[] keys)
        {
            throw new NotImplementedException();
        }

        public string[] GetManufacturerSettingsKeys(int manufacturerId)
        {
            throw new NotImplementedException();
        }

        public void CreateMicroServiceRule(NoahMicroServiceRule rule)
        {
            throw new NotImplementedException();
        }

        public void UpdateMicroServiceRule(NoahMicroServiceRule rule)
        {
            throw new NotImplementedException();
        }

        public void RemoveMicroServiceRule(Guid alertGuid)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Privevex.Noah
{
    /// <summary>
    /// Looks up the manufacturers and their data on the server.
    /// </summary>
    public class VisitBrowser
    {
        private readonly BusinessAPI.BusinessAPI _businessApi;

        public VisitBrowser(BusinessAPI.BusinessAPI businessApi)
        {
            _businessApi = businessApi;
        }

        /// <summary>
        /// Null when the server knows no manufacturer of that ID.
        /// </summary>
        public Manufacturer GetManufacturer(int manufacturerID)
        {
            Manufacturer m = (Manufacturer)_businessApi.Request("GetManufacturer", manufacturerID);
            if (m != null)
            {
                m.BusinessApi = _businessApi;
            }
            return m;
        }

        public Manufacturer[] GetManufacturers()
        {
            Manufacturer[] manufacturers = (Manufacturer[])_businessApi.Request("GetManufacturers");
            foreach (Manufacturer m in manufacturers)
            {
                m.BusinessApi = _businessApi;
            }
            return manufacturers;
        }

        /// <summary>
        /// The accessor of one manufacturer's configurations, or of every manufacturer's with ID -1.
        /// </summary>
        public object GetManufacturerDataAccessor(int manufacturerID)
        {
            return new ManufacturerDataAccessor(this, manufacturerID);
        }
    }
}

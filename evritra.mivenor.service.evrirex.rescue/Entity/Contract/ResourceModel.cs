namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// A file of a rescue: where it is served, its MD5, its kind and whether it is unzipped.
    /// </summary>
    public class ResourceModel
    {
        public string URI { get; set; }

        public string MD5 { get; set; }

        public string Type { get; set; }

        public bool UnZip { get; set; }

        public string Name { get; set; }
    }
}

namespace evritra.mivenor.service.common.webservices.Entity
{
    /// <summary>
    /// A file the update needs, such as the phone's update app.
    /// </summary>
    public class Resource
    {
        public string ResourceName { get; set; }

        public string ResourceUrl { get; set; }

        public string Md5 { get; set; }

        public bool? NeedSysPermission { get; set; }
    }
}

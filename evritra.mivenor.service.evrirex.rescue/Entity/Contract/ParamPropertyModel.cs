namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// A parameter the web service asks for: PropertyValue is its key, PropertyName what the user is shown.
    /// </summary>
    public class ParamPropertyModel
    {
        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }
    }
}

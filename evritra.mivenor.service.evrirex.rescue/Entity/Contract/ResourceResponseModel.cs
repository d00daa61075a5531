using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.rescue.Entity.Contract
{
    /// <summary>
    /// The web service's answer to a resource request: the rescue files and recipe, or the next parameter to ask for with its values.
    /// </summary>
    public class ResourceResponseModel
    {
        public string ModelName { get; set; }

        public ResourceModel RomResource { get; set; }

        public ResourceModel ToolResource { get; set; }

        public ResourceModel CountryCode { get; set; }

        public ResourceModel IconResource { get; set; }

        public string RecipeResource { get; set; }

        public ParamPropertyModel ParamProperty { get; set; }

        public List<string> ParamValues { get; set; }
    }
}

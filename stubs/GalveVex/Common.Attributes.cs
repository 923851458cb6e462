// Stand-in for the GalveVex agent's SDK: the attributes that mark a plug-in and its collection methods.
namespace Torritix.GalveVex.Common.Attributes;

public class DtpPluginAttribute : Attribute
{
    public DtpPluginAttribute(string id, string name, string description)
    { }
}

public class PluginRequiresAttribute : Attribute
{
    public string? Id      { get; set; }
    public string? Version { get; set; }
}

public class CollectionMethodAttribute : Attribute
{
}

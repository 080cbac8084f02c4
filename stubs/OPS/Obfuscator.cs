// Stand-in for the OPS obfuscator's attributes: build-time markers, they carry nothing.
namespace OPS.Obfuscator.Attribute
{
    public class DoNotObfuscateClassAttribute : System.Attribute { }
    public class DoNotRenameAttribute : System.Attribute { }
}

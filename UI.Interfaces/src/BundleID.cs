/*
 * Names an app in three parts; ToString joins them as Qualifier.Organization.Application, with
 * null parts becoming empty.
 */
namespace UI.Interfaces
{
    public record BundleID
    {
        public string Qualifier { get; init;}
        public string Organization { get; init;}
        public string Application { get; init;}

        public override string ToString() => Qualifier + "." + Organization + "." + Application;
    }
}

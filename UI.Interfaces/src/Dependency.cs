/*
 * Describes a dependency and its pending action; ToString builds the bound text, e.g. Description
 * "Driver", UseCase "", RebootNeeded gives "Driver (pending reboot)".
 */
namespace UI.Interfaces
{
    public class Dependency
    {
        public string Description { get; init; }
        public string UseCase { get; init; }
        
        public Operation Operation { get; init; }

        // Required for XAML bindings
        public override string ToString() =>
            Description +
            (!string.IsNullOrEmpty(UseCase) ? ": " + UseCase : "") +
            (Operation == Operation.RebootNeeded ? " (pending reboot)" : "");
    }
}

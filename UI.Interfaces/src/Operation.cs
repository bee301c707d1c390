/*
 * Action a Dependency needs; RebootNeeded adds "(pending reboot)" to its text.
 */
namespace UI.Interfaces
{
    public enum Operation
    {
        Install,
        Update,
        RebootNeeded,
    }
}

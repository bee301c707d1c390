namespace UI.Interfaces
{
    /// <summary>
    /// The whole theme of an app: its Stargate and boarding UI.
    /// </summary>
    public interface IUITheme : IStargateTheme, IBoardingTheme
    {
    }
}

namespace UI.Interfaces
{
    /// <summary>
    /// Common theme UI.
    /// </summary>
    public interface IProjectTheme : ILogoTheme, ISupportTheme
    {
        /// <summary>
        /// Version Tag.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Without trailing space. Full name including vendor.
        /// </summary>
        string ProjectName { get; }

        /// <summary>
        /// Whether the project is Luna Display.
        /// </summary>
        bool IsLuna => ProjectName == "Luna Display";
    }
}

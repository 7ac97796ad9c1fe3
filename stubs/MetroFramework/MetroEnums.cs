// Stand-in for the MetroFramework WinForms library (not served by NuGet): the enums the
// project's designer code sets. Only the members the project uses.

namespace MetroFramework
{
    /// <summary>Accent colour of a form's top stripe and of the highlighted parts of controls.</summary>
    public enum MetroColorStyle
    {
        Blue,
        White
    }

    /// <summary>Light or dark look of a control that does not use custom colours.</summary>
    public enum MetroThemeStyle
    {
        Light
    }

    public enum MetroCheckBoxSize
    {
        Medium
    }

    public enum MetroComboBoxSize
    {
        Small
    }

    public enum MetroLabelSize
    {
        Small
    }

    public enum MetroLabelWeight
    {
        Regular
    }

    public enum MetroTextBoxSize
    {
        Medium
    }
}

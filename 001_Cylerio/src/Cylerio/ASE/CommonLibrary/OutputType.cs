using System;

namespace Cylerio.ASE.CommonLibrary
{
    /// <summary>
    /// The kinds of output an alert is sent to; also the kind of a GIS information row and of an
    /// active output.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum OutputType
    {
        Email,
        Sms,
        Smartphone,
        Iphone,
        Android,
        WindowsPhone,
        WindowsApp,
        SocialMediaAccount
    }

    /// <summary>
    /// Converts an output type to the string stored in the Kind columns and back.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class OutputTypeConverter
    {
        public static string OutputTypeToString(OutputType outputType)
        {
            return outputType.ToString();
        }

        public static OutputType StringToOutputType(string value)
        {
            return (OutputType)Enum.Parse(typeof(OutputType), value, true);
        }
    }
}

/*
 * Turns bound values into display text for WPF bindings, choosing the conversion by tokens found
 * in the binding's ConverterParameter. Convert tests the parameter against each token in a fixed
 * order, and the first match wins. Most size branches expect the value as a string of bytes and
 * hand it to one of the private siConvert helpers. Two branches read XML documents stored in
 * application properties to map raw values to labels. Any exception anywhere becomes an empty
 * string, so a bad value shows blank rather than failing the binding.
 */
namespace HPSF_Resource
{
    using System;
    using System.Windows.Data;
    using System.Windows;
    using System.Xml;
    using Microsoft.Win32;
    using System.Management;


    [ValueConversion(typeof(object), typeof(string))]
    public class FormattingConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// With no parameter the value's own text is returned, and a null value gives "" whatever
        /// the parameter is.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text;
            int i;
            object result;
       
            try
            {
                string format = parameter as string;
                text = "";
                if (format != null && value != null)
                {
                    // The parameter itself is the composite format string here, so it must hold a
                    // placeholder such as {0:d} for the date to appear.
                    if (format.Contains("siDate"))
                    {
                        value = System.Convert.ToDateTime(value);
                        text = string.Format(culture, format, value);
                    }
                    else if (format.Contains("@K"))
                    {
                        text = siConvertSizeMbps(value);
                    }
                    else if (format.Contains("@M"))
                    {
                        text = siConvertSizeKB(value);
                    }
                    else if (format.Contains("@N"))
                    {
                        text = siConvertSizeMB(value);
                    }
                    else if (format.Contains("@G"))
                    {
                        text = siConvertSizeGB(value);
                    }
                    else if (format.Contains("@R"))
                    {
                        text = siConvertSizeMemMB(value);
                    }
                    else if (format.Contains("@B"))
                    {
                        text = siConvertSizeMemGB(value);
                    }
                    else if (format.Contains("@I"))
                    {
                        i = System.Convert.ToInt32(value);
                        i++;
                        text = i.ToString();
                    }
                    else if (format.Contains("@S"))
                    {
                        // @S needs a string value; a value of 1 or less, or non-numeric text,
                        // gives "", and "2400" gives "2400 MHz".
                        if (!string.IsNullOrEmpty((string)value))
                        {
                            if (System.Convert.ToInt32((string)value) > 1)
                            {
                                text = ((string)value + " MHz");
                            }
                        }
                    }
                    else if (format.Contains("@D"))
                    {
                        // @D likewise adds one, so disk index 0 shows as "Disk: 1".
                        i = System.Convert.ToInt32(value);
                        i++;
                        text = ("Disk: " + i.ToString());
                    }
                    else if (format.Contains("@F") && !format.Contains("@Frag"))
                    {
                        // A non-string value throws on the cast, and the whole result becomes "".
                        if (string.IsNullOrEmpty((string)value))
                        {
                            text = "(Local disk)";
                        }
                        else
                        {
                            text = "(" + (string)value + ")";
                        }
                    }
                    else if (format.Contains("$"))
                    {
                        if (!string.IsNullOrEmpty((string)value))
                        {
                            // The key is the parameter with every $, { and } removed, so
                            // "{$SIDriveStatus}" gives "SIDriveStatus".
                            string labelKey = format.Replace("$", "");
                            labelKey = labelKey.Replace("{", "").Replace("}", "");
                            System.Xml.XmlDocument systemInfoItems = (System.Xml.XmlDocument)Application.Current.Properties["SystemInfoItems"];
                            // For drive status the value is a disk index. It selects the instance
                            // whose Index equals it in the "SystemInfoSI" document and is replaced
                            // by that instance's SmartStatus text; no matching instance throws and
                            // gives "".
                            if (labelKey == "SIDriveStatus")
                            {
                                System.Xml.XmlDocument systemInfoSI = (System.Xml.XmlDocument)Application.Current.Properties["SystemInfoSI"];
                                XmlNode xmlNode = systemInfoSI.SelectSingleNode("CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='HP_DiskDrive'][PROPERTY[@NAME='Index']/VALUE='" + value + "']");
                                value = xmlNode.SelectSingleNode("PROPERTY[@NAME='SmartStatus']").InnerText;
                            }
                            // The label is the text of the matching LABEL under the Master
                            // category's SUBCATEGORY with this key; with no match the text stays
                            // "".
                            if (systemInfoItems.SelectSingleNode("SI_CATEGORIES/CATEGORY[@Name='Master']/SUBCATEGORY[@Key='" + labelKey + "']/LABEL[@SIName='" + value.ToString() + "']") != null)
                            {
                                text = systemInfoItems.SelectSingleNode("SI_CATEGORIES/CATEGORY[@Name='Master']/SUBCATEGORY[@Key='" + labelKey + "']/LABEL[@SIName='" + value.ToString() + "']").InnerText;
                            }
                        }
                    }
                    else if (format.Contains("@Frag"))
                    {
                        // Values above 99 show nothing, so the 888 that
                        // VolumeLoader.loadVolumeinfo stores when bRunDefrag is false renders
                        // blank, while 12 gives "12% Fragmentation".
                        if (System.Convert.ToDouble(value) > 99.0)
                        {
                            text = "";
                        }
                        else
                        {
                            text = System.Convert.ToDouble(value).ToString() + "% " + "Fragmentation";
                        }
                    }
                    else if (value.ToString().Length > 0)
                    {
                        value = System.Convert.ToDouble(value);
                        text = string.Format(culture, format, value);
                    }
                    else
                    {
                        text = "";
                    }
                    result = text;
                }
                else if (value != null)
                {
                    result = value.ToString();
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Returns null for every call, so bindings through this converter pass nothing back to the
        /// source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        private string siConvertSizeMemMB(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                double num = 0.0;
                if (text != null && text.Length > 0)
                {
                    double num2 = System.Convert.ToDouble(text);
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    if (num2 > 0.99)
                    {
                        num = System.Math.Round(num2, 2);
                        text = num.ToString("#,###");
                    }
                    else if (num2 < 1.0)
                    {
                        text = num2.ToString(".###");
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        private string siConvertSizeMemGB(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                double num = 0.0;
                if (text != null && text.Length > 0)
                {
                    double num2 = System.Convert.ToDouble(text);
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    if (num2 > 0.99)
                    {
                        // Above 0.99 GiB, bytes are also turned into thousands of MiB; if that
                        // figure formats as a single digit under "#.#" it is shown, otherwise the
                        // GiB figure with up to two decimals is used.
                        double num3 = System.Convert.ToDouble(text);
                        num3 /= 1024.0;
                        num3 /= 1024.0;
                        num3 /= 1000.0;
                        double num4 = System.Math.Round(num3, 2);
                        string text2 = num4.ToString("#.#");
                        // For 2097152000 bytes, 2000 / 1000 formats as "2" and gives "2 GB" rather
                        // than "1.95 GB"; for 8589934592 bytes, 8.192 formats as "8.2", so the GiB
                        // branch gives "8 GB".
                        if (text2.Length == 1)
                        {
                            text = num4.ToString("# GB");
                        }
                        else
                        {
                            num = System.Math.Round(num2, 2);
                            text = num.ToString("#.## GB");
                        }
                    }
                    else if (num2 < 1.0)
                    {
                        num2 *= 1024.0;
                        text = num2.ToString("### MB");
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Converts bytes to GiB with no unit, so "1610612736" gives "1.5" and 1005 MiB gives
        /// ".98". Under 1000 MiB, a period is followed by the first three characters of the MiB
        /// text, so 512 MiB gives ".512". Shorter text throws and gives "".
        /// </summary>
        private string siConvertSizeGB(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                if (text != null && text.Length > 0)
                {
                    double num = System.Convert.ToDouble(text);
                    num /= 1024.0;
                    num /= 1024.0;
                    num /= 1024.0;
                    if (num >= 1000.0 / 1024.0)
                    {
                        text = num.ToString("#.##");
                    }
                    else if (num < 1.0)
                    {
                        num *= 1024.0;
                        text = "." + num.ToString().Substring(0, 3);
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        private string siConvertSizeKB(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                double num = 0.0;
                if (text != null && text.Length > 0)
                {
                    double num2 = System.Convert.ToDouble(text);
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    if (num2 > 0.99)
                    {
                        num = System.Math.Round(num2, 2);
                        text = num.ToString();
                    }
                    else if (num2 < 1.0)
                    {
                        num = System.Math.Round(num2, 3);
                        text = num2.ToString().Substring(0, 3);
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        private string siConvertSizeMB(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                double num = 0.0;
                if (text != null && text.Length > 0)
                {
                    double num2 = System.Convert.ToDouble(text);
                    num2 /= 1024.0;
                    num2 /= 1024.0;
                    if (num2 > 0.99)
                    {
                        num = System.Math.Round(num2, 3);
                        text = num.ToString();
                    }
                    else if (num2 < 1.0)
                    {
                        text = "1";
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }

        private string siConvertSizeMbps(object objSize)
        {
            string result;
            try
            {
                string text = (string)objSize;
                if (text != null && text.Length > 0)
                {
                    double num = System.Convert.ToDouble(text);
                    num *= 1E-06;
                    if (num < 1.0)
                    {
                        num = System.Math.Round(num, 3);
                        text = num.ToString(".###");
                    }
                    else if (num > 0.99 && num < 1000.0)
                    {
                        num = System.Math.Round(num, 2);
                        text = num.ToString();
                    }
                    else if (num > 999.0)
                    {
                        text = num.ToString("#,###");
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}

/*
 * Static string checks, address and email formatting helpers, and a reader for three known
 * application meta-data keys. fetchDataFromManifest never throws: every failure comes back as an
 * empty string, which is what the callers test to apply their defaults. A small extension class
 * sets the status-bar color on API 21 and above.
 */
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.Runtime;
using Android.Text.Format;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Models.NewServiceAddress;
using System;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using Net = Android.Net;

namespace Garmenix.Com.Droid.Util
{
    public class Validator
    {
        public static bool IsValidString(String str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            return true;
        }

        public static string swapString(string str)
        {
            // Reverses comma-separated pieces and joins them with single spaces, keeping each
            // piece's own whitespace. "Smith, John" gives " John Smith": the built string " John
            // Smith " loses only its final space. "" gives "", and null throws.
            string[] stringList = str.Split(',');
            string newString = "";
            for (int i = stringList.Length - 1; i >= 0; i--)
            {
                newString = newString + stringList[i] + " ";
            }
            return newString.Substring(0, newString.Length - 1);
        }

        public string getFormatedAddress(Value val)
        {
            // Non-empty parts get a trailing comma, except country, and empty parts become ""
            // while their separating spaces stay. Street "1 Main", postal "12345" and country "US"
            // alone give "1 Main," followed by four spaces and then "12345, US".
            return string.Format("{0} {1} {2} {3} {4} {5}", string.IsNullOrEmpty(val.StreetAddress) ? "" : val.StreetAddress + ",", string.IsNullOrEmpty(val.AddressLocality) ? "" : val.AddressLocality + ",",
                  string.IsNullOrEmpty(val.AddressSubregion) ? "" : val.AddressSubregion + ",", string.IsNullOrEmpty(val.AddressRegion) ? "" : val.AddressRegion + ",",
                  string.IsNullOrEmpty(val.PostalCode) ? "" : val.PostalCode + ",", string.IsNullOrEmpty(val.AddressCountry) ? "" : val.AddressCountry);
        }

        public static bool isValidEmail(string inputEmail)
        {
            // The local part allows letters, digits, _, - and dots. The domain is either a
            // bracketed three-octet prefix or dotted labels, and it ends in 2–15 alphanumerics or
            // 1–3 digits plus an optional ]. A null input makes IsMatch throw.
            string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                  @".)+))([a-zA-Z0-9]{2,15}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
                return true;
            return false;
        }

        public string fetchDataFromManifest(string key)
        {
            try
            {
                string dataString = string.Empty;
                // Reads the meta-data Bundle declared on the application element of the manifest.
                Android.OS.Bundle bundle = Application.Context.PackageManager.GetApplicationInfo(Application.Context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData).MetaData;
                switch (key)
                {
                    case "TargetEnvironment":
                        dataString = bundle.GetString(key);
                        break;
                    // This key is read as an int and turned into text. The other two known keys
                    // are read as strings, and an unknown key returns "".
                    case "SessionTimeout":
                        dataString = bundle.GetInt(key).ToString();
                        break;
                    case "APIMStatusCheckRequired":
                        // A missing string entry makes ToString throw on null, so the catch below
                        // turns it into "".
                        dataString = bundle.GetString(key).ToString();
                        break;
                    default:
                        dataString = string.Empty;
                        break;
                }
                return dataString;
            }
            catch (Exception ex)
            {
                Console.WriteLine("exception == " + ex.Message);
                return string.Empty;
            }
        }
    }
   

    static class WindowManager 
    {
        /// <summary>
        /// Clearing TranslucentStatus and enabling DrawsSystemBarBackgrounds lets the window paint
        /// the given color, whatever the parameter's name suggests. Below API 21 nothing changes.
        /// </summary>
        internal static void SetStatusBarColor(this Activity activity, Android.Graphics.Color white)
        { 
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                activity.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                activity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                activity.Window.SetStatusBarColor(white);
            }
        }
    }

}

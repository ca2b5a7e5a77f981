/*
 * Maps the device's Android SDK level to a release codename string. Build.VERSION.SdkInt is
 * converted to its integer value, and a switch picks the name for that level. Any level without a
 * case returns null. That includes 20 and every level above 24, so callers must handle null.
 */
using Android.OS;
using System;


namespace ClassLibrary.Model
{
    class ModelAndroidName
    {
        public string Name()
        {
            // Convert.ToInt32 turns the BuildVersionCodes enum value into its number. For example,
            // a device on level 23 yields 23, which returns "M".
            switch (Convert.ToInt32(Build.VERSION.SdkInt))
            {
                case 1: return "BASE";
                case 2: return "BASE_1_1";
                case 3: return "CUPCAKE";
                case 4: return "DONUT";
                case 5: return "ECLAIR";
                case 6: return "ECLAIR_0_1";
                case 7: return "ECLAIR_MR1";
                case 8: return "FROYO";
                case 9: return "GINGERBREAD";
                case 10: return "GINGERBREAD_MR1";
                case 11: return "HONEYCOMB";
                case 12: return "HONEYCOMB_MR1";
                case 13: return "HONEYCOMB_MR2";
                case 14: return "ICE_CREAM_SANDWICH";
                case 15: return "ICE_CREAM_SANDWICH_MR1";
                case 16: return "JELLY_BEAN";
                case 17: return "JELLY_BEAN_MR1";
                case 18: return "JELLY_BEAN_MR2";
                case 19: return "KITKAT";
                case 21: return "LOLLIPOP";
                case 22: return "LollipopMr1";
                case 23: return "M";
                case 24: return "N";
            }

            return null;
        }
    }
}

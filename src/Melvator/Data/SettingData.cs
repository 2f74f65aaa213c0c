/*
 * Maintenance key/value settings, looked up by id in ConstData's Setting store. The integer and
 * float helpers fall back to a default when a key is missing or its value is empty.
 */
namespace Melvator.Data
{
    /// <summary>
    /// マスタデータ　メンテナンスオブジェクト用
    /// </summary>
    public class SettingData
    {
        public SettingData()
        {
            
        }

		#region Members
        public string Id {get; set;}                            //id
        public string Value {get; set;}                         //各キー値
        public string RelatedMasterCategory {get; set;}         //関係性のあるマスタ

		#endregion

        public static string GetSettingValue(string key, string defaultValue = null)
        {
            var settings = ConstData.Instance.Setting;

            SettingData data;

            // Only a missing key yields defaultValue; a row whose Value is null or empty is
            // returned as it is.
            if (settings.TryGetValue(key, out data))
            {
                return data.Value;
            }
            return defaultValue;
        }

        public static int GetSettingValueAsInteger(string key, int defaultValue)
        {
			string result = GetSettingValue(key);
			
			// Both a missing key and an empty value fall back to the default. Any other text goes
			// to int.Parse with the current culture and throws if it is not an integer: "12" gives
			// 12, but "12a" throws.
			if( result == null || result.Equals( string.Empty ) )
			{
				return defaultValue;
			}
			
			return int.Parse( result );
        }
		
		public static float GetSettingValueAsFloat(string key, float defaultValue)
		{
			string result = GetSettingValue(key);
			
			if( result == null || result.Equals( string.Empty ) )
			{
				return defaultValue;
			}
			
			// Invariant culture keeps "." as the decimal separator, so "1.5" reads as 1.5 whatever
			// the device locale.
			return float.Parse( result, System.Globalization.CultureInfo.InvariantCulture );
		}
    }
}

/*
 * Holds a list of bundle name/version entries for each asset bundle type, and lets Unity serialize
 * that dictionary through two parallel lists. Before serialization, each key goes to keys and its
 * entries are joined into one string in values. After deserialization, the strings are split back
 * into entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Data {
	[Serializable]
	public class AssetBundleData : ISerializationCallbackReceiver {

		public string ResourceVersionCode;

		private Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>> _data;
		public Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>> Data {
			get {
				return _data;
			} private set {
				_data = value;
			}
		}

		[SerializeField]
		List<AssetBundleTypes> keys = new List<AssetBundleTypes>();

		[SerializeField]
		List<string> values = new List<string>();


		public AssetBundleData() {
			Data = new Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>>();
		}

		public AssetBundleData( Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>> data ) {
			Data = data;
		}

		public void OnBeforeSerialize()
		{
			if( Data == null ) {
				return;
			}

			// keys and values are filled in the same key order, so index i in one list pairs with
			// index i in the other.
			keys = new List<AssetBundleTypes>( Data.Keys );
			values = new List<string>();
			Data.Keys.ForEach( x => {
				values.Add( string.Join( ",", Data[x].Select( y => y.GetString() ).ToArray() ) );
			} );
		}

		public void OnAfterDeserialize()
		{
			// Only as many pairs as both lists hold are rebuilt, and empty pieces are skipped; for
			// example, "a:1,b:2" yields entries a/1 and b/2.
			var count = Math.Min( keys.Count, values.Count );
			Data = new Dictionary<AssetBundleTypes, List<AssetBundleItemInfo>>( count );
			for( var i = 0; i < count; ++i ) {
				var vs = values[i].Split( ',' );
				var item = vs.Where( x => !string.IsNullOrEmpty( x ) ).Select( x => {
					var v = x.Split( ':' );
					var single = new AssetBundleItemInfo();
					single.Name = v[0];
					single.Version = v[1];
					return single;
				} ).ToList();
				Data.Add( keys[i], item );
			}
		}
	}
}

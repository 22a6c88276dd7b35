/*
 * Names one bundle entry; GetString gives the "Name:Version" form that AssetBundleData joins and
 * splits.
 */
using System;
namespace App.Data {
	[Serializable]
	public class AssetBundleItemInfo {
		public string Version;
		public string Name;
		public string GetString() {
			return Name + ":" + Version;
		}
	}
}

/*
 * Holds one banner's image and destination. DestSceneViewType parses dest_scene_view on each read,
 * so an unknown name throws there.
 */
using System;
using App.Api.EnumModel;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BannerInfo
	{
		public int banner_id;
		public string image_url;
		public string dest_scene_view;
		public string dest_param;

		public BannerInfo() {}

		public DestSceneViewType DestSceneViewType => (DestSceneViewType)Enum.Parse(typeof(DestSceneViewType), dest_scene_view);
	}
}

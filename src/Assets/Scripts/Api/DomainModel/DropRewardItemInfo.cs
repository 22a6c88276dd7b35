/*
 * Carries one dropped reward box and its gift, and parses the box colour and reward type strings
 * into enums on each read. Both parses throw when the string names no member.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class DropRewardItemInfo
	{
		public string box_color;
		public bool drop_flag;
		public string reward_type;
		public GiftshipInfo giftship_info;
	
		public DropRewardItemInfo ()
		{
		}
	
		public RewardBoxColor RewardBoxColor {
			get { 
				return (RewardBoxColor)Enum.Parse (typeof(RewardBoxColor), this.box_color);
			}		
		}
	
		public DropRewardType DropRewardType {
			get { 
				return (DropRewardType)Enum.Parse (typeof(DropRewardType), this.reward_type);
			}		
		}
	}
}

/*
 * Plain serializable record of one equipment entry's key, name, grade level and up flag.
 */
using System;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class EquipmentInfo
	{
		public string key;
		public string name;
		public int grade_level;
		public bool up_flag;
	
		public EquipmentInfo ()
		{
		}
	}
}

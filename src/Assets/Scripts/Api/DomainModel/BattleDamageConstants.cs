/*
 * Holds the battle damage tuning values parsed from one CSV row. Column 0 is not read, and columns
 * 1 to 7 fill the fields in order.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BattleDamageConstants
	{
		public float critical_damage;
		public float back_damage;
		public float weak_point_damage;
		public float time_damage_penetration;
		public int swing_width_min;
		public int swing_widht_max;
		public float min_damage_percentage;

		public BattleDamageConstants(string[] csv)
		{
			// Each empty column becomes 0. Floats use the invariant culture, so a decimal point
			// parses the same under every device locale.
			critical_damage = !string.IsNullOrEmpty(csv[1]) ? float.Parse(csv[1], CultureInfo.InvariantCulture) : 0;
			back_damage = !string.IsNullOrEmpty(csv[2]) ? float.Parse(csv[2], CultureInfo.InvariantCulture) : 0;
			weak_point_damage = !string.IsNullOrEmpty(csv[3]) ? float.Parse(csv[3], CultureInfo.InvariantCulture) : 0;
			time_damage_penetration = !string.IsNullOrEmpty(csv[4]) ? float.Parse(csv[4], CultureInfo.InvariantCulture) : 0;
			swing_width_min = !string.IsNullOrEmpty(csv[5]) ? int.Parse(csv[5]) : 0;
			swing_widht_max = !string.IsNullOrEmpty(csv[6]) ? int.Parse(csv[6]) : 0;
			min_damage_percentage = !string.IsNullOrEmpty(csv[7]) ? float.Parse(csv[7], CultureInfo.InvariantCulture) : 0;
		}
	}
}

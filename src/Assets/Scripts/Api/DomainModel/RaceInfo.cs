/*
 * Serializable race record whose RaceType property parses key into the RaceType enum by name,
 * throwing on unknown text.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
	public sealed class RaceInfo
	{
		public RaceInfo ()
		{

		}

        public string key;
        public string name;

        public RaceType RaceType {
            get { return (RaceType)Enum.Parse(typeof(RaceType), key); }
        }
    }
}

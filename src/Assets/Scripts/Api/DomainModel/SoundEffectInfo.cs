/*
 * Serializable record that carries only a sound effect key.
 */
using System;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class SoundEffectInfo
	{
		public SoundEffectInfo ()
		{
		}

        public string key;
	}
}

/*
 * Plain serializable pair of an event item title and its amount.
 */
using System;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class EventItemAmountInfo
	{
		public string title;
		public int amount;
	
		public EventItemAmountInfo ()
		{
		}
	}
}

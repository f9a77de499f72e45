/*
 * A date and time that can be saved in a serialized asset: the engine's serializer does not write
 * DateTime, so the value is kept as round-trip text and converts to and from DateTime implicitly.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace DorlaVia.Notifications
{
	[Serializable]
	public struct UDateTime
	{
		/// <summary>
		/// The value in the round-trip ("o") format; empty means DateTime's default value.
		/// </summary>
		[SerializeField]
		private string _dateTime;

		public DateTime dateTime
		{
			get
			{
				return string.IsNullOrEmpty(_dateTime)
					? default(DateTime)
					: DateTime.Parse(_dateTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			set
			{
				_dateTime = value.ToString("o", CultureInfo.InvariantCulture);
			}
		}

		public static implicit operator DateTime(UDateTime udt)
		{
			return udt.dateTime;
		}

		public static implicit operator UDateTime(DateTime dt)
		{
			return new UDateTime { dateTime = dt };
		}
	}
}

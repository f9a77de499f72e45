/*
 * The store product a purchase display or button stands for, as set in the inspector.
 */
using System;

namespace DorlaVia.Purchasing
{
	[Serializable]
	public class ProductID
	{
		public string ID;
	}
}

/*
 * An AAdverts subclass that adds no members of its own.
 */
using UnityEngine;

namespace DorlaVia.Adverts.MockAds
{
	public class MockAdverts : AAdverts
	{
	}
}

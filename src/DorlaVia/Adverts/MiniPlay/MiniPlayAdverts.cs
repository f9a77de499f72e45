/*
 * An AAdverts subclass that adds no members of its own.
 */
using UnityEngine;

namespace DorlaVia.Adverts.MiniPlay
{
	public class MiniPlayAdverts : AAdverts
	{
	}
}

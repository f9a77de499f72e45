/*
 * Holds one reward pack and, when given, a private copy of a list of server special offers.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Playfab;

namespace Assets.Scripts.Windows
{
	public class OfferWrapper
	{
		public RewardPack SpecialOffer;
		public List<ServerSpecialOfferManager.ServerSpecialOffer> ServerSpecialOffers;

		public OfferWrapper(RewardPack specialOffer, List<ServerSpecialOfferManager.ServerSpecialOffer> serverOffers)
		{
			SpecialOffer = specialOffer;
			if (serverOffers != null)
			{
				// Copying the list keeps later changes to the caller's list out of this wrapper;
				// with null input the field stays null rather than empty.
				ServerSpecialOffers = new List<ServerSpecialOfferManager.ServerSpecialOffer>(serverOffers);
			}
		}
	}
}

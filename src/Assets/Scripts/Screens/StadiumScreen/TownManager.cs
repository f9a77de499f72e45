/*
 * Singleton that holds the town's eight Building data entries, one per building kind, and resolves
 * a BuildingID to its entry. StadiumController reads these fields directly to set up its building
 * views.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Screens.StadiumScreen
{
    public class TownManager : Singleton<TownManager>
    {
        public Building StadiumBuilding;
        public Building HospitalBuilding;
        public Building MarketplaceBuilding;
        public Building AcademyBuilding;
        public Building FactoryBuilding;
        public Building HotelBuilding;
        public Building BrickyardBuilding;
        public Building CinemaBuilding;

        /// <summary>
        /// Reads through Instance rather than this object's fields, so every case returns the
        /// singleton's data. Any ID other than the eight listed, such as BuildingID.Undefined,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public Building GetBuilding(BuildingID buildingId)
        {
            switch (buildingId)
            {
                case BuildingID.Academy:
                    return Instance.AcademyBuilding;
                case BuildingID.Brickyard:
                    return Instance.BrickyardBuilding;
                case BuildingID.Cinema:
                    return Instance.CinemaBuilding;
                case BuildingID.Factory:
                    return Instance.FactoryBuilding;
                case BuildingID.Hospital:
                    return Instance.HospitalBuilding;
                case BuildingID.Hotel:
                    return Instance.HotelBuilding;
                case BuildingID.Marketplace:
                    return Instance.MarketplaceBuilding;
                case BuildingID.Stadium:
                    return Instance.StadiumBuilding;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

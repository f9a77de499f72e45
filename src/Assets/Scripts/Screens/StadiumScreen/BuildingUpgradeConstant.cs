/*
 * Works out building upgrade coin prices, brick prices, upgrade durations and daily revenue from
 * per-building base values. Each public getter first copies one building's values into the private
 * static fields (_usedBaseVal, _maxLevel, _usedTimeMultiplier), then calls a Compute method that
 * reads only those fields. The setter must run right before its Compute call, because every getter
 * overwrites the same shared fields. Prices grow as a running sum over levels, time grows with
 * level and a multiplier, and revenue grows linearly with level.
 */
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Data;

namespace Assets.Scripts.Screens.StadiumScreen
{
    public class BuildingUpgradeConstant
    {
        public static int BaseStadiumRevenue = 500;
        public static int BaseCinemaRevenue = 250;
        public static int BaseHospitalRevenue = 1;
        public static int BaseBrickyardRevenue = 4;
        public static int BaseMarketplaceRevenue = 500;
        public static int BaseAcademyRevenue = 250;
        public static int BaseFactoryRevenue = 250;
        public static int BaseHotelRevenue = 1;
        public static int BaseStadiumPrice = 500;
        public static int BaseCinemaPrice = 500;
        public static int BaseHospitalPrice = 500;
        public static int BaseBrickyardPrice = 500;
        public static int BaseMarketplacePrice = 500;
        public static int BaseAcademyPrice = 500;
        public static int BaseFactoryPrice = 500;
        public static int BaseHotelPrice = 500;
        public static int BaseStadiumBrickPrice = 1;
        public static int BaseCinemaBrickPrice = 1;
        public static int BaseHospitalBrickPrice = 1;
        public static int BaseBrickyardBrickPrice = 1;
        public static int BaseMarketplaceBrickPrice = 1;
        public static int BaseAcademyBrickPrice = 1;
        public static int BaseFactoryBrickPrice = 1;
        public static int BaseHotelBrickPrice = 1;
        /// <summary>
        /// Times are in seconds, so 900 is the 15-minute base that ComputeTime scales by level.
        /// </summary>
        public static int BaseStadiumTime = 900;                //15 minutes
        public static int BaseCinemaTime = 900;                 //15 minutes
        public static int BaseHospitalTime = 900;               //15 minutes
        public static int BaseBrickyardTime = 900;              //15 minutes
        public static int BaseMarketplaceTime = 900;            //15 minutes
        public static int BaseAcademyTime = 900;                //15 minutes
        public static int BaseFactoryTime = 900;                //15 minutes
        public static int BaseHotelTime = 900;                  //15 minutes
        /// <summary>
        /// Max levels bound the price loop in ComputePrice and the level passed through
        /// MathHelper.Limit in ComputeTime; revenue does not use them.
        /// </summary>
        public static int MaxStadiumLevel = 50;
        public static int MaxCinemaLevel = 30;
        public static int MaxHospitalLevel = 30;
        public static int MaxBrickyardLevel = 50;
        public static int MaxMarketplaceLevel = 30;
        public static int MaxAcademyLevel = 30;
        public static int MaxFactoryLevel = 30;
        public static int MaxHotelLevel = 30;
        /// <summary>
        /// Used only for levels above 1, because ComputeTime forces the multiplier to 1 at level 1.
        /// </summary>
        public static int StadiumTimeMultiplier = 2;
        public static int CinemaTimeMultiplier = 2;
        public static int HospitalTimeMultiplier = 2;
        public static int BrickyardTimeMultiplier = 2;
        public static int MarketplaceTimeMultiplier = 2;
        public static int AcademyTimeMultiplier = 2;
        public static int FactoryTimeMultiplier = 2;
        public static int HotelTimeMultiplier = 2;

        /// <summary>
        /// Shared between the Set* methods and the Compute* methods; they hold only the values of
        /// the building set up most recently.
        /// </summary>
        private static int _maxLevel;
        private static int _usedBaseVal;
        private static int _usedTimeMultiplier;
        private enum PriceMode
        {
            CoinPrice,
            BrickPrice,
            TimePrice,
        }

        /// <summary>
        /// Example for any building with the defaults: level 1 gives 1 * 900 * 1 = 900, level 2
        /// gives 2 * 900 * 2 = 3600, and level 3 gives 5400 seconds.
        /// </summary>
        public static int GetUpgradeTime(BuildingID buildingID, int newLevel)
        {
            SetBasePrice(buildingID, PriceMode.TimePrice);
            return ComputeTime(newLevel);
        }

        /// <summary>
        /// With a base of 500, level 3 costs 500 + 1000 + 1500 = 3000 coins, which is base * level
        /// * (level + 1) / 2.
        /// </summary>
        public static int GetUpgradePrice(BuildingID buildingID, int newLevel)
        {
            SetBasePrice(buildingID, PriceMode.CoinPrice);
            return ComputePrice(newLevel);
        }

        /// <summary>
        /// Uses the same running sum as the coin price; with base 1, level 4 costs 1 + 2 + 3 + 4 =
        /// 10 bricks.
        /// </summary>
        public static int GetBrickPrice(BuildingID buildingID, int newLevel)
        {
            SetBasePrice(buildingID, PriceMode.BrickPrice);
            return ComputePrice(newLevel);
        }

        /// <summary>
        /// Revenue is base * level, so a Stadium at level 4 earns 2000, or 4000 when
        /// CoinsMultiplier is 2.
        /// </summary>
        public static int GetDailyRevenue(BuildingID buildingID, int newLevel)
        {
            SetBaseRevenue(buildingID);
            return ComputeDailyRevenue(newLevel);
        }
        
        /// <summary>
        /// An unlisted BuildingID falls back to the Stadium values.
        /// </summary>
        private static void SetBasePrice(BuildingID buildingID, PriceMode mode)
        {
            switch (buildingID)
            {
                case BuildingID.Stadium:
                    SetImportantVars(mode, BaseStadiumPrice, BaseStadiumBrickPrice, BaseStadiumTime, MaxStadiumLevel, StadiumTimeMultiplier);
                    break;
                case BuildingID.Cinema:
                    SetImportantVars(mode, BaseCinemaPrice, BaseCinemaBrickPrice, BaseCinemaTime, MaxCinemaLevel, CinemaTimeMultiplier);
                    break;
                case BuildingID.Hospital:
                    SetImportantVars(mode, BaseHospitalPrice, BaseHospitalBrickPrice, BaseHospitalTime, MaxHospitalLevel, HospitalTimeMultiplier);
                    break;
                case BuildingID.Hotel:
                    SetImportantVars(mode, BaseHotelPrice, BaseHotelBrickPrice, BaseHotelTime, MaxHotelLevel, HotelTimeMultiplier);
                    break;
                case BuildingID.Factory:
                    SetImportantVars(mode, BaseFactoryPrice, BaseFactoryBrickPrice, BaseFactoryTime, MaxFactoryLevel, FactoryTimeMultiplier);
                    break;
                case BuildingID.Academy:
                    SetImportantVars(mode, BaseAcademyPrice, BaseAcademyBrickPrice, BaseAcademyTime, MaxAcademyLevel, AcademyTimeMultiplier);
                    break;
                case BuildingID.Brickyard:
                    SetImportantVars(mode, BaseBrickyardPrice, BaseBrickyardBrickPrice, BaseBrickyardTime, MaxBrickyardLevel, BrickyardTimeMultiplier);
                    break;
                case BuildingID.Marketplace:
                    SetImportantVars(mode, BaseMarketplacePrice, BaseMarketplaceBrickPrice, BaseMarketplaceTime, MaxMarketplaceLevel, MarketplaceTimeMultiplier);
                    break;
                default:
                    SetImportantVars(mode, BaseStadiumPrice, BaseStadiumBrickPrice, BaseStadiumTime, MaxStadiumLevel, StadiumTimeMultiplier);
                    break;
            }
        }

        /// <summary>
        /// The mode picks which base value becomes _usedBaseVal. The time multiplier is written
        /// only in TimePrice mode, so the price getters leave the value from the previous time call
        /// in place; the price methods do not read it.
        /// </summary>
        private static void SetImportantVars(PriceMode mode, int basePrice, int baseBrickPrice, int baseTime, int maxLevel, int timeMultiplier)
        {
            _usedBaseVal = mode == PriceMode.CoinPrice ? basePrice : mode == PriceMode.BrickPrice ? baseBrickPrice : baseTime;
            _maxLevel = maxLevel;
            if (mode == PriceMode.TimePrice)
            {
                _usedTimeMultiplier = timeMultiplier;
            }
        }

        /// <summary>
        /// CoinsMultiplier scales only the Stadium, Marketplace, Academy, Factory and Cinema
        /// revenue, and only when it is above 1. Hospital, Hotel, Brickyard and the default case
        /// keep their base value unchanged.
        /// </summary>
        private static void SetBaseRevenue(BuildingID buildingID)
        {
            switch (buildingID)
            {
                case BuildingID.Stadium:
                    _usedBaseVal = BaseStadiumRevenue;
                    if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        _usedBaseVal *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    break;
                case BuildingID.Hospital:
                    _usedBaseVal = BaseHospitalRevenue;
                    break;
                case BuildingID.Marketplace:
                    _usedBaseVal = BaseMarketplaceRevenue;
                    if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        _usedBaseVal *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    break;
                case BuildingID.Academy:
                    _usedBaseVal = BaseAcademyRevenue;
                    if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        _usedBaseVal *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    break;
                case BuildingID.Factory:
                    _usedBaseVal = BaseFactoryRevenue;
                    if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        _usedBaseVal *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    break;
                case BuildingID.Hotel:
                    _usedBaseVal = BaseHotelRevenue;
                    break;
                case BuildingID.Brickyard:
                    _usedBaseVal = BaseBrickyardRevenue;
                    break;
                case BuildingID.Cinema:
                    _usedBaseVal = BaseCinemaRevenue;
                    if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        _usedBaseVal *= GlobalData.ApplicationData.CoinsMultiplier;
                    }

                    break;
                default:
                    _usedBaseVal = BaseStadiumRevenue;
                    break;
            }
        }

        /// <summary>
        /// Adds base * i for each level i from 1 upward and stops once i equals the requested
        /// level. If the level is never matched, for example 0 or a level above the maximum, the
        /// loop runs to its upper bound and returns the full sum up to that bound.
        /// </summary>
        private static int ComputePrice(int level)
        {
            int result = 0;
            // The bound is _maxLevel passed through MathHelper.Limit with 1 as the lower bound.
            int until = MathHelper.Limit(_maxLevel, 1, _maxLevel);
            for (int i = 1; i <= until; i++)
            {
                //get the new value for the level
                result += _usedBaseVal * i;
                //if the level is reached, get out of loop
                if (level == i)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Passes level through MathHelper.Limit with bounds 1 and _maxLevel before multiplying.
        /// Level 1 uses a multiplier of 1, so the first upgrade takes exactly the base time.
        /// </summary>
        private static int ComputeTime(int level)
        {
            level = MathHelper.Limit(level, 1, _maxLevel);
            if (level == 1)
            {
                // This overwrites the shared field. The next GetUpgradeTime call restores the
                // building's multiplier through SetImportantVars, so the change does not carry
                // over into later time calls.
                _usedTimeMultiplier = 1;
            }
            return level * _usedBaseVal * _usedTimeMultiplier;
        }
        /// <summary>
        /// The level is not limited here, so any value scales the base linearly; level 0 gives 0.
        /// </summary>
        private static int ComputeDailyRevenue(int level)
        {
            return level * _usedBaseVal;
        }
    }
}

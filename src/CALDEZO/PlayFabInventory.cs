/*
 * Enums that name the store catalogue's bundles, containers, item classes and item ids, nested in
 * PlayFabInventory; the class has no other members.
 */
namespace CALDEZO
{
    public class PlayFabInventory
    {
        public enum BundleId
        {
            Empty
        }

        public enum ContainerId
        {
            Empty
        }

        /// <summary>
        /// The lowercase class names are the same words that appear inside the item ids, e.g.
        /// boatskin in _03454_boatskin01_motor_tier01.
        /// </summary>
        public enum ItemClass
        {
            Empty,
            boatskin,
            adremoval,
            sharkskin
        }

        public enum ItemId
        {
            /// <summary>
            /// The ids start with an underscore because C# identifiers can't begin with a digit;
            /// the list matches CatalogID in the same order, with Empty where CatalogID has None.
            /// </summary>
            Empty,
            _03454_boatskin01_motor_tier01,
            _03454_boatskin02_racing_tier01,
            _03454_boatskin03_sailing_tier01,
            _03454_boatskin04_polynesian_tier01,
            _03454_boatskin05_submarine_tier01,
            _03454_boatskin06_brody_tier01,
            _03454_boatskin07_hooper_tier01,
            _03454_boatskin08_police_tier01,
            _03454_boatskin09_hunter_tier01,
            _03454_boatskin10_river_tier01,
            _03454_adremoval_micro_tier03,
            _03454_sharkskin01_mecha_tier01,
            _03454_sharkskin02_scarred_tier01,
            _03454_sharkskin03_hammer_tier01,
            _03454_sharkskin04_goblin_tier01,
            _03454_sharkskin05_bull_tier01,
            _03454_sharkskin06_tiger_tier01,
            _03454_sharkskin07_thresher_tier01,
            _03454_sharkskin08_whale_tier01,
            _03454_sharkskin09_baskin_tier01,
            _03454_sharkskin10_device_tier01,
            _03454_sharkskin11_holo_tier01
        }
    }
}

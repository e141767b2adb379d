/// <summary>
/// This module contains all of our Soomla.Store.IStoreAssets interface implementations. These classes determine
/// the currencies, goods, upgrades, and economy structures available to the game.
/// 
/// IStoreAssets is an interface that tells Soomla how to build an economy by pairing the economy structure defined
/// by our IStoreAssets class with the Soomla library that handles that economy structure.
/// </summary>
using UnityEngine;
using Soomla;
using Soomla.Store;
using System.Collections.Generic;
using System;

namespace ValroVio {
    /// <summary>
    /// Defines the whole store economy that Soomla builds from: three currencies, ten currency
    /// packs, and the goods and category below. Every item ID must be unique across all of them,
    /// because lookups here and in the store go by ItemId.
    /// </summary>
    public class StorePackages : IStoreAssets {

        // MARKET ITEM IDs
        public const string MAIN_CURRENCY_ITEM_ID = "currency_gem";
        /// <summary>
        /// These IDs are the keys the store keeps balances under. Changing one makes it a different
        /// item, so existing balances stay under the old key.
        /// </summary>
        public const string SOFT_CURRENCY_ITEM_ID = "currency_star";

        /// <summary>
        /// Market product IDs must match the products set up in the app stores. The number in each
        /// ID is the gem amount, not the price. For example, GEM_2_PACK sells "gem_20", which gives
        /// 20 gems for 1.99.
        /// </summary>
        public const string GEM_2_PACK_PRODUCT_ID = "gem_20";
        public const string GEM_5_PACK_PRODUCT_ID = "gem_55";
        public const string GEM_10_PACK_PRODUCT_ID = "gem_120";
        public const string GEM_20_PACK_PRODUCT_ID = "gem_325";
        /// <summary>
        /// Star packs use the same four prices as the gem packs but give ten times the amount or
        /// more, from 200 up to 3250.
        /// </summary>
        public const string STAR_2_PACK_PRODUCT_ID = "star_200";
        public const string STAR_5_PACK_PRODUCT_ID = "star_550";
        public const string STAR_10_PACK_PRODUCT_ID = "star_1200";
        public const string STAR_20_PACK_PRODUCT_ID = "star_3250";
        /// <summary>
        /// The starter pack and no-ads product IDs also serve as the item IDs of their LifetimeVG
        /// goods, so the good and the market product share one key.
        /// </summary>
        public const string STARTER_PACK_PRODUCT_ID = "starter_pack";
        public const string NO_ADS_PRODUCT_ID = "no_more_ads";


        /// <summary>
        /// Used as the item ID of the consumable REVIVE good.
        /// </summary>
        public const string REVIVE_ID = "revive";

        /// <summary>
        /// There is no unlock for level 1. GetLevelUnlockItem maps index 0 to null for that reason.
        /// </summary>
        public const string UNLOCK_LEVEL_2_ID = "level2";
        public const string UNLOCK_LEVEL_3_ID = "level3";
        public const string UNLOCK_LEVEL_4_ID = "level4";
        public const string UNLOCK_LEVEL_5_ID = "level5";
        public const string UNLOCK_LEVEL_6_ID = "level6";
        public const string UNLOCK_LEVEL_7_ID = "level7";
        public const string UNLOCK_LEVEL_8_ID = "level8";

        /// <summary>
        /// Every hat ID has to be listed in three places: GetGoodsHelper, GetHat and
        /// GENERAL_CATEGORY. Leave one out and the hat is missing from that lookup.
        /// </summary>
        public const string HAT_RADAR_ID = "hat_radar";
        public const string HAT_TOP_ID = "hat_top";
        public const string HAT_HAWK_ID = "hat_hawk";

        public const string HAT_BRIM_ID = "hat_brim";
        public const string HAT_HALO_ID = "hat_halo";
        public const string HAT_RAY_ID = "hat_ray";
        public const string HAT_WELDER_ID = "hat_welder";
        public const string HAT_SAMURAI_ID = "hat_samurai";
        public const string HAT_VIKING_ID = "hat_viking";
        public const string HAT_BUNNY_EARS_ID = "hat_bunny_ears";
        public const string HAT_COWBOY_ID = "hat_cowboy";
        public const string HAT_ROMAN_ID = "hat_roman";
        public const string HAT_CHEF_ID = "hat_chef";
        public const string HAT_HOCKEY_ID = "hat_hockey";
        public const string HAT_WIZARD_ID = "hat_wizard";
        public const string HAT_FEDORA_ID = "hat_fedora";
        public const string HAT_EGG_ID = "hat_egg";
        public const string HAT_FOOTBALL_ID = "hat_football";
        public const string HAT_CLOWN_ID = "hat_clown";
        public const string HAT_CAT_ID = "hat_cat";
        public const string HAT_TURTLE_ID = "hat_turtle";
        public const string HAT_PROPELLER_ID = "hat_propeller";
        public const string HAT_FISHBOWL_ID = "hat_fishbowl";
        public const string HAT_SKULL_ID = "hat_skull";
        public const string HAT_KNIGHT_ID = "hat_knight";
        public const string HAT_SOMBRERO_ID = "hat_sombrero";

        // VIRTUAL CURRENCIES
        public static VirtualCurrency MAIN_CURRENCY =
            new VirtualCurrency(
                "Gem",						// Name
                "",						            // Description
                "currency_gem"                      // Item ID
            );

        /// <summary>
        /// The soft currency is bought with the STAR packs and spent on the cheaper hats.
        /// </summary>
        public static VirtualCurrency SOFT_CURRENCY =
            new VirtualCurrency(
                "Star",						        // Name
                "",						            // Description
                "currency_star"                     // Item ID
            );

        // VIRTUAL CURRENCY PACKS
        public static VirtualCurrencyPack GEM_2_PACK =
            new VirtualCurrencyPack(
                "GemPack",				            // Name
                "20 Gems for in-game items", // Description
                "gem_20",					        // Item ID
                20,						            // Number of currencies in the pack
                MAIN_CURRENCY_ITEM_ID, 		        // We give gems when purchased
                new PurchaseWithMarket(GEM_2_PACK_PRODUCT_ID, 1.99)
            );

        /// <summary>
        /// The larger packs give more per unit of price. 20 gems for 1.99 is about 10 per unit, and
        /// 55 for 4.99 is about 11.
        /// </summary>
        public static VirtualCurrencyPack GEM_5_PACK =
            new VirtualCurrencyPack(
                "GemPack",				            // Name
                "55 Gems for in-game items", // Description
                GEM_5_PACK_PRODUCT_ID,					        // Item ID
                55,						            // Number of currencies in the pack
                MAIN_CURRENCY_ITEM_ID, 		        // We give gems when purchased
                new PurchaseWithMarket(GEM_5_PACK_PRODUCT_ID, 4.99)
            );

        /// <summary>
        /// 120 gems for 9.99 is about 12 gems per unit of price.
        /// </summary>
        public static VirtualCurrencyPack GEM_10_PACK =
            new VirtualCurrencyPack(
                "GemPack",				            // Name
                "120 Gems for in-game items", // Description
                GEM_10_PACK_PRODUCT_ID,					        // Item ID
                120,						            // Number of currencies in the pack
                MAIN_CURRENCY_ITEM_ID, 		        // We give gems when purchased
                new PurchaseWithMarket(GEM_10_PACK_PRODUCT_ID, 9.99)
            );

        /// <summary>
        /// 325 gems for 19.99 is about 16.3 gems per unit of price, the best rate of the gem packs.
        /// </summary>
        public static VirtualCurrencyPack GEM_20_PACK =
            new VirtualCurrencyPack(
                "GemPack",				            // Name
                "325 Gems for in-game items", // Description
                GEM_20_PACK_PRODUCT_ID,					// Item ID
                325,						        // Number of currencies in the pack
                MAIN_CURRENCY_ITEM_ID, 		        // We give gems when purchased
                new PurchaseWithMarket(GEM_20_PACK_PRODUCT_ID, 19.99)
            );

        /// <summary>
        /// 200 stars for 1.99 is about 100 stars per unit of price.
        /// </summary>
        public static VirtualCurrencyPack STAR_2_PACK =
            new VirtualCurrencyPack(
                "StarPack",				            // Name
                "200 stars for in-game items", // Description
                STAR_2_PACK_PRODUCT_ID,					        // Item ID
                200,						            // Number of currencies in the pack
                SOFT_CURRENCY_ITEM_ID, 		        // We give stars when purchased
                new PurchaseWithMarket(STAR_2_PACK_PRODUCT_ID, 1.99)
            );

        public static VirtualCurrencyPack STAR_5_PACK =
            new VirtualCurrencyPack(
                "StarPack",				            // Name
                "550 Stars for in-game items", // Description
                STAR_5_PACK_PRODUCT_ID,					        // Item ID
                550,						            // Number of currencies in the pack
                SOFT_CURRENCY_ITEM_ID, 		        // We give stars when purchased
                new PurchaseWithMarket(STAR_5_PACK_PRODUCT_ID, 4.99)
            );

        public static VirtualCurrencyPack STAR_10_PACK =
            new VirtualCurrencyPack(
                "StarPack",				            // Name
                "1200 Stars for in-game items", // Description
                STAR_10_PACK_PRODUCT_ID,					        // Item ID
                1200,						            // Number of currencies in the pack
                SOFT_CURRENCY_ITEM_ID, 		        // We give stars when purchased
                new PurchaseWithMarket(STAR_10_PACK_PRODUCT_ID, 9.99)
            );

        /// <summary>
        /// 3250 stars for 19.99 is about 163 stars per unit of price, the best rate of the star
        /// packs.
        /// </summary>
        public static VirtualCurrencyPack STAR_20_PACK =
            new VirtualCurrencyPack(
                "StarPack",				            // Name
                "3250 Stars for in-game items", // Description
                STAR_20_PACK_PRODUCT_ID,					// Item ID
                3250,						        // Number of currencies in the pack
                SOFT_CURRENCY_ITEM_ID, 		        // We give stars when purchased
                new PurchaseWithMarket(STAR_20_PACK_PRODUCT_ID, 19.99)
            );

        // DAILY CHALLENGE TOKENS: refilled each day, more bought with gems
        public const string TOKEN_CURRENCY_ITEM_ID = "currency_token";

        public static VirtualCurrency TOKEN_CURRENCY =
            new VirtualCurrency(
                "Token",						        // Name
                "",						            // Description
                TOKEN_CURRENCY_ITEM_ID              // Item ID
            );

        public static VirtualCurrencyPack TOKEN_3_PACK =
            new VirtualCurrencyPack(
                "TokenPack",				            // Name
                "3 daily challenge tokens",         // Description
                "token_3",					        // Item ID
                3,						            // Number of currencies in the pack
                TOKEN_CURRENCY_ITEM_ID, 		        // We give tokens when purchased
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 5)
            );

        public static VirtualCurrencyPack TOKEN_10_PACK =
            new VirtualCurrencyPack(
                "TokenPack",				            // Name
                "10 daily challenge tokens",        // Description
                "token_10",					        // Item ID
                10,						            // Number of currencies in the pack
                TOKEN_CURRENCY_ITEM_ID, 		        // We give tokens when purchased
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 15)
            );

        public static VirtualCurrencyPack[] TokenPacks()
        {
            return new VirtualCurrencyPack[] { TOKEN_3_PACK, TOKEN_10_PACK };
        }

        // VIRTUAL GOODS

        /** Static Virtual Goods **/

		// This is a consumable, currency based virtual good	
		public static VirtualGood REVIVE =
			new SingleUseVG(
				"Revive",										// Name
				"Player continues level from checkpoint",  		                // Description
				REVIVE_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 4) // Purchase it with main currency
			);

        /// <summary>
        /// A LifetimeVG is owned once, not stacked. This good is also returned by
        /// GetNonConsumableItems.
        /// </summary>
        public static VirtualGood NO_ADS_NONCONS =
            new LifetimeVG(
                "No Ads",                                                           // Name
                "Disable in-game ads.",                                             // Description
                NO_ADS_PRODUCT_ID,                                                  // Item ID
                new PurchaseWithMarket(NO_ADS_PRODUCT_ID, 1.99)                     // Purchase type for this item
            );

        /// <summary>
        /// Only the purchase is defined here. What the pack grants is listed separately in
        /// STARTER_PACK_BUNDLE.
        /// </summary>
        public static VirtualGood STARTER_PACK =
            new LifetimeVG(
                "Starter Pack",                                                     // Name
                "Discounted item bundle.",                                          // Description
                STARTER_PACK_PRODUCT_ID,                                                  // Item ID
                new PurchaseWithMarket(STARTER_PACK_PRODUCT_ID, 4.99)               // Purchase type for this item
            );

        /// <summary>
        /// The two arrays are read in parallel, so their lengths and order must match. Here that
        /// means 1 no-ads, 75 gems and 1 samurai hat.
        /// </summary>
        public static StoreBundle STARTER_PACK_BUNDLE = new StoreBundle(new int[]{1, 75, 1},
            new string[]{NO_ADS_PRODUCT_ID, MAIN_CURRENCY_ITEM_ID, HAT_SAMURAI_ID});

        /** Unlocks **/
        public static VirtualGood UNLOCK_LEVEL_2 =
			new LifetimeVG(
				"Level 2 Unlock",										// Name
				"Unlocks level 2",  		                // Description
				UNLOCK_LEVEL_2_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
			);

        /// <summary>
        /// Unlock prices rise by 5 gems per level, from 10 for level 2 to 35 for level 7.
        /// </summary>
        public static VirtualGood UNLOCK_LEVEL_3 =
			new LifetimeVG(
				"Level 3 Unlock",										// Name
				"Unlocks level 3",  		                // Description
				UNLOCK_LEVEL_3_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 15) // Purchase it with main currency
			);

        public static VirtualGood UNLOCK_LEVEL_4 =
			new LifetimeVG(
				"Level 4 Unlock",										// Name
				"Unlocks level 4",  		                // Description
				UNLOCK_LEVEL_4_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 20) // Purchase it with main currency
			);

        public static VirtualGood UNLOCK_LEVEL_5 =
			new LifetimeVG(
				"Level 5 Unlock",										// Name
				"Unlocks level 5",  		                // Description
				UNLOCK_LEVEL_5_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 25) // Purchase it with main currency
			);

        public static VirtualGood UNLOCK_LEVEL_6 =
			new LifetimeVG(
				"Level 6 Unlock",										// Name
				"Unlocks level 6",  		                // Description
				UNLOCK_LEVEL_6_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 30) // Purchase it with main currency
			);

        public static VirtualGood UNLOCK_LEVEL_7 =
			new LifetimeVG(
				"Level 7 Unlock",										// Name
				"Unlocks level 7",  		                // Description
				UNLOCK_LEVEL_7_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 35) // Purchase it with main currency
			);

        /// <summary>
        /// Level 8 costs 35 gems, the same as level 7, so it does not follow the +5 step.
        /// </summary>
        public static VirtualGood UNLOCK_LEVEL_8 =
			new LifetimeVG(
				"Level 8 Unlock",										// Name
				"Unlocks level 8",  		                // Description
				UNLOCK_LEVEL_8_ID,										// Item ID
				new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 35) // Purchase it with main currency
			);

        /** Unlock Items **/
        public static VirtualGood HAT_RADAR =
            new LifetimeVG(
                "Antenna",										// Name
                "",  		                // Description
                HAT_RADAR_ID,										// Item ID
                new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 25) // Purchase it with soft currency
            );

        /// <summary>
        /// Soft-currency hats come in price tiers of 25, 100, 500 and 1000 stars.
        /// </summary>
        public static VirtualGood HAT_HALO =
            new LifetimeVG(
                "Halo Hat",										// Name
                "",  		                // Description
                HAT_HALO_ID,										// Item ID
                new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 100) // Purchase it with soft currency
            );

        public static VirtualGood HAT_TOP =
            new LifetimeVG(
                "Top hat",										// Name
                "",  		                // Description
                HAT_TOP_ID,										// Item ID
                new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 500) // Purchase it with soft currency
            );


        public static VirtualGood HAT_HAWK =
            new LifetimeVG(
                "Hawk hat",										// Name
                "",  		                // Description
                HAT_HAWK_ID,										// Item ID
                new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 1000) // Purchase it with soft currency
            );

        /// <summary>
        /// Most gem hats cost 10 gems. The samurai hat costs 35 and is also granted by the starter
        /// bundle.
        /// </summary>
        public static VirtualGood HAT_BRIM =
            new LifetimeVG(
                "Brim Hat",										// Name
                "",  		                // Description
                HAT_BRIM_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_RAY =
            new LifetimeVG(
                "Ray Hat",										// Name
                "",  		                // Description
                HAT_RAY_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_WELDER =
            new LifetimeVG(
                "Welder Hat",										// Name
                "",  		                // Description
                HAT_WELDER_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_SAMURAI =
            new LifetimeVG(
                "Samurai Hat",										// Name
                "",  		                // Description
                HAT_SAMURAI_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 35) // Purchase it with main currency
            );

        public static VirtualGood HAT_VIKING =
            new LifetimeVG(
                "Viking Hat",										// Name
                "",  		                // Description
                HAT_VIKING_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_BUNNY_EARS =
            new LifetimeVG(
                "Bunny Ears",										// Name
                "",  		                // Description
                HAT_BUNNY_EARS_ID,										// Item ID
                new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 1000) // Purchase it with soft currency
            );

        public static VirtualGood HAT_COWBOY =
            new LifetimeVG(
                "Cowboy",										// Name
                "",  		                // Description
                HAT_COWBOY_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_ROMAN =
            new LifetimeVG(
                "Roman",										// Name
                "",  		                // Description
                HAT_ROMAN_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_CHEF =
            new LifetimeVG(
                "Chef",										// Name
                "",  		                // Description
                HAT_CHEF_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_HOCKEY =
            new LifetimeVG(
                "Hockey",										// Name
                "",  		                // Description
                HAT_HOCKEY_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_WIZARD =
            new LifetimeVG(
                "Wizard",										// Name
                "",  		                // Description
                HAT_WIZARD_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_FEDORA =
            new LifetimeVG(
                "Fedora",										// Name
                "",  		                // Description
                HAT_FEDORA_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_EGG =
            new LifetimeVG(
                "Egg",										// Name
                "",  		                // Description
                HAT_EGG_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_FOOTBALL =
            new LifetimeVG(
                "Football",										// Name
                "",  		                // Description
                HAT_FOOTBALL_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_CLOWN =
            new LifetimeVG(
                "Clown",										// Name
                "",  		                // Description
                HAT_CLOWN_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_CAT =
            new LifetimeVG(
                "Cat",										// Name
                "",  		                // Description
                HAT_CAT_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_TURTLE =
            new LifetimeVG(
                "Turtle",										// Name
                "",  		                // Description
                HAT_TURTLE_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_PROPELLER =
            new LifetimeVG(
                "Propeller",										// Name
                "",  		                // Description
                HAT_PROPELLER_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_FISHBOWL =
            new LifetimeVG(
                "Fishbowl",										// Name
                "",  		                // Description
                HAT_FISHBOWL_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_SKULL =
            new LifetimeVG(
                "Skull",										// Name
                "",  		                // Description
                HAT_SKULL_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_KNIGHT =
            new LifetimeVG(
                "Knight",										// Name
                "",  		                // Description
                HAT_KNIGHT_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        public static VirtualGood HAT_SOMBRERO =
            new LifetimeVG(
                "Sombrero",										// Name
                "",  		                // Description
                HAT_SOMBRERO_ID,										// Item ID
                new PurchaseWithVirtualItem(MAIN_CURRENCY_ITEM_ID, 10) // Purchase it with main currency
            );

        /** Upgrades **/
        // Each boost's upgrade levels in order; owning the first n of them is upgrade level n.
        public static VirtualGood SHIELD_UPGRADE_1 = new LifetimeVG("Shield Upgrade 1", "", "shield_upgrade_1", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 50));
        public static VirtualGood SHIELD_UPGRADE_2 = new LifetimeVG("Shield Upgrade 2", "", "shield_upgrade_2", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 150));
        public static VirtualGood SHIELD_UPGRADE_3 = new LifetimeVG("Shield Upgrade 3", "", "shield_upgrade_3", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 300));
        public static VirtualGood MAGNET_UPGRADE_1 = new LifetimeVG("Magnet Upgrade 1", "", "magnet_upgrade_1", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 50));
        public static VirtualGood MAGNET_UPGRADE_2 = new LifetimeVG("Magnet Upgrade 2", "", "magnet_upgrade_2", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 150));
        public static VirtualGood MAGNET_UPGRADE_3 = new LifetimeVG("Magnet Upgrade 3", "", "magnet_upgrade_3", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 300));
        public static VirtualGood BOOTS_UPGRADE_1 = new LifetimeVG("Boots Upgrade 1", "", "boots_upgrade_1", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 50));
        public static VirtualGood BOOTS_UPGRADE_2 = new LifetimeVG("Boots Upgrade 2", "", "boots_upgrade_2", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 150));
        public static VirtualGood BOOTS_UPGRADE_3 = new LifetimeVG("Boots Upgrade 3", "", "boots_upgrade_3", new PurchaseWithVirtualItem(SOFT_CURRENCY_ITEM_ID, 300));

        public static VirtualGood[] GetUpgrades(Powerup.PowerupType type)
        {
            switch (type)
            {
                case Powerup.PowerupType.Shield:
                    return new VirtualGood[] { SHIELD_UPGRADE_1, SHIELD_UPGRADE_2, SHIELD_UPGRADE_3 };
                case Powerup.PowerupType.Magnet:
                    return new VirtualGood[] { MAGNET_UPGRADE_1, MAGNET_UPGRADE_2, MAGNET_UPGRADE_3 };
                case Powerup.PowerupType.Boots:
                    return new VirtualGood[] { BOOTS_UPGRADE_1, BOOTS_UPGRADE_2, BOOTS_UPGRADE_3 };
            }
            return new VirtualGood[0];
        }

        // VIRTUAL CATEGORIES
        public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
            "General", new List<string>(new string[] { 
                    REVIVE_ID, 
                    NO_ADS_PRODUCT_ID,
                    STARTER_PACK_PRODUCT_ID, 
                    UNLOCK_LEVEL_2_ID,
                    UNLOCK_LEVEL_3_ID,
                    UNLOCK_LEVEL_4_ID,
                    UNLOCK_LEVEL_5_ID,
                    UNLOCK_LEVEL_6_ID,
                    UNLOCK_LEVEL_7_ID,
                    UNLOCK_LEVEL_8_ID,
                    HAT_RADAR_ID,
                    HAT_TOP_ID,
                    HAT_HAWK_ID,
                    HAT_BRIM_ID,
                    HAT_HALO_ID,
                    HAT_RAY_ID,
                    HAT_WELDER_ID,
                    HAT_SAMURAI_ID,
                    HAT_VIKING_ID,
                    HAT_BUNNY_EARS_ID, 
                    HAT_COWBOY_ID,
                    HAT_ROMAN_ID,
                    HAT_CHEF_ID,
                    HAT_HOCKEY_ID,
                    HAT_WIZARD_ID,
                    HAT_FEDORA_ID,
                    HAT_EGG_ID,
                    HAT_FOOTBALL_ID,
                    HAT_CLOWN_ID,
                    HAT_CAT_ID,
                    HAT_TURTLE_ID,
                    HAT_PROPELLER_ID,
                    HAT_FISHBOWL_ID,
                    HAT_SKULL_ID,
                    HAT_KNIGHT_ID,
                    HAT_SOMBRERO_ID
                })
        );

        /// <summary>
        /// The version of the economy structure configuration (this class).
        /// </summary>
        /// <returns>The version.</returns>
        public int GetVersion() {
            // Raise this number whenever any item definition changes, so the store rebuilds its
            // saved economy data.
            return 12;
        }

        /// <summary>
        /// The currencies that exist in this economy structure.
        /// </summary>
        /// <returns>The currencies.</returns>
        public VirtualCurrency[] GetCurrencies() {
            return new VirtualCurrency[] {
                MAIN_CURRENCY,
                SOFT_CURRENCY,
                TOKEN_CURRENCY
            };
        }

        /// <summary>
        /// The goods that exist in this economy structure.
        /// </summary>
        /// <returns>The goods.</returns>
        public VirtualGood[] GetGoods() {
            // This goes through a static helper so that GetGoodById can list the goods without a
            // StorePackages instance.
            return GetGoodsHelper();
        }

        private static VirtualGood[] GetGoodsHelper() {
            // Builds a new array on every call, so callers may keep or change the result without
            // affecting others.
            return new VirtualGood[] {
				REVIVE,

                NO_ADS_NONCONS,
                STARTER_PACK,

                UNLOCK_LEVEL_2,
                UNLOCK_LEVEL_3,
                UNLOCK_LEVEL_4,
                UNLOCK_LEVEL_5,
                UNLOCK_LEVEL_6,
                UNLOCK_LEVEL_7,
                UNLOCK_LEVEL_8,

                HAT_RADAR,
                HAT_TOP,
                HAT_HAWK,
                HAT_BRIM,
                HAT_HALO,
                HAT_RAY,
                HAT_WELDER,
                HAT_SAMURAI,
                HAT_VIKING,
                HAT_BUNNY_EARS,
                HAT_COWBOY,
                HAT_ROMAN,
                HAT_CHEF,
                HAT_HOCKEY,
                HAT_WIZARD,
                HAT_FEDORA,
                HAT_EGG,
                HAT_FOOTBALL,
                HAT_CLOWN,
                HAT_CAT,
                HAT_TURTLE,
                HAT_PROPELLER,
                HAT_FISHBOWL,
                HAT_SKULL,
                HAT_KNIGHT,
                HAT_SOMBRERO,

                SHIELD_UPGRADE_1, SHIELD_UPGRADE_2, SHIELD_UPGRADE_3,
                MAGNET_UPGRADE_1, MAGNET_UPGRADE_2, MAGNET_UPGRADE_3,
                BOOTS_UPGRADE_1, BOOTS_UPGRADE_2, BOOTS_UPGRADE_3
			};
        }
        public static VirtualGood GetGoodById(string id) {
            // This is a linear search that returns null when no good has the given ID. Currency
            // packs and currencies are not searched.
            return Array.Find(GetGoodsHelper(), good => good.ItemId == id);
        }
            
        /// <summary>
        /// The currency packs that exist in this economy structure.
        /// </summary>
        /// <returns>The currency packs.</returns>
        public VirtualCurrencyPack[] GetCurrencyPacks() {
            // Lists all ten packs. HardCurrencyPacks, SoftCurrencyPacks and TokenPacks return the
            // gem, star and token parts of this list.
            return new VirtualCurrencyPack[] {
                GEM_2_PACK,
                GEM_5_PACK,
                GEM_10_PACK,
                GEM_20_PACK,
                STAR_2_PACK,
                STAR_5_PACK,
                STAR_10_PACK,
                STAR_20_PACK,
                TOKEN_3_PACK,
                TOKEN_10_PACK
            };
        }

        /// <summary>
        /// The virtual categories that exist in this economy structure. This is used to categorize goods.
        /// </summary>
        /// <returns>The categories.</returns>
        public VirtualCategory[] GetCategories() {
            // There is only one category, and every good must be listed in GENERAL_CATEGORY to
            // belong to it.
            return new VirtualCategory[] { GENERAL_CATEGORY };
        }

        public VirtualGood[] GetNonConsumableItems()
        {
            // These two are the only LifetimeVGs bought with real money. Unlocks and hats are
            // lifetime goods too but are not returned here.
            return new VirtualGood[] { NO_ADS_NONCONS, STARTER_PACK };
        }

        public static VirtualGood GetLevelUnlockItem(int i)
        {
            // The index is zero-based per level: i = 1 gives the level 2 unlock. Index 0 is null
            // because level 1 has no unlock.
            VirtualGood[] levelUnlocks = new VirtualGood[]{null, UNLOCK_LEVEL_2,UNLOCK_LEVEL_3, UNLOCK_LEVEL_4,
                UNLOCK_LEVEL_5, UNLOCK_LEVEL_6, UNLOCK_LEVEL_7, UNLOCK_LEVEL_8};

            // Out-of-range indices return null rather than throwing.
            if (i >= 0 && i < levelUnlocks.Length)
            {
                return levelUnlocks[i];
            }

            return null;
        }

        public static VirtualGood GetHat(string itemId)
        {
            // This searches hats only. An unknown ID, or the ID of a good that is not a hat,
            // returns null.
            VirtualGood[] hatItems = new VirtualGood[]{HAT_RADAR, HAT_TOP, HAT_HAWK, HAT_BRIM, HAT_HALO, HAT_RAY,
                HAT_WELDER, HAT_SAMURAI, HAT_VIKING, HAT_BUNNY_EARS, 
                HAT_COWBOY, HAT_ROMAN, HAT_CHEF, HAT_HOCKEY, 
                HAT_WIZARD, HAT_FEDORA, HAT_EGG, HAT_FOOTBALL, 
                HAT_CLOWN, HAT_CAT, HAT_TURTLE, HAT_PROPELLER, 
                HAT_FISHBOWL, HAT_SKULL, HAT_KNIGHT, HAT_SOMBRERO};

            foreach (VirtualGood item in hatItems)
            {
                if (item.ItemId == itemId)
                {
                    return item;
                }
            }

            return null;

        }

        public static VirtualCurrencyPack[] HardCurrencyPacks()
        {
            return new VirtualCurrencyPack[] { GEM_2_PACK, GEM_5_PACK, GEM_10_PACK, GEM_20_PACK };
        }

        public static VirtualCurrencyPack[] SoftCurrencyPacks()
        {
            return new VirtualCurrencyPack[] { STAR_2_PACK, STAR_5_PACK, STAR_10_PACK, STAR_20_PACK };
        }

    }
}

/*
 * Registers a stat hook that gives any body carrying XerathTPHandler extra armor.
 */
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;

namespace Xerath
{
    class Hook
    {
        internal static void Hooks()
        {
            R2API.RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
        }

        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, R2API.RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (sender.GetComponent<XerathTPHandler>())
            {
                // Armor grows with damage, so a body with 12 damage gains 3 armor.
                args.armorAdd += (sender.damage * 0.25f);
            }
        }
    }
}

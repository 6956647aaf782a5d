/*
 * Loads the mod's embedded asset bundle and sound bank from the assembly's manifest resources.
 */
using R2API;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Xerath
{
    class Assets
    {
        public static AssetBundle MainAssetBundle;
        public static void PopulateAssets()
        {
            // The bundle is loaded only on the first call, but the sound bank below is read and
            // added again on every call.
            if (MainAssetBundle == null)
            {
                using (Stream assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Xerath.xerathassets"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Xerath.Xerath.bnk"))
            {
                var memoryBank = new byte[stream.Length];
                stream.Read(memoryBank, 0, memoryBank.Length);
                SoundAPI.SoundBanks.Add(memoryBank);
            }
        }
    }
}

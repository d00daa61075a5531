/*
 * Holds string constants that identify the rescue flash views: device and ROM choice, ROM
 * download, extraction, flashing, the flash-button tip, success, common failure and ROM deletion.
 * Each value is a GUID-format string.
 */
namespace evritra.mivenor.service.evrirex.rescue.common
{
    public class TypeEnum
    {
        /// <summary>
        /// A struct used only to group constants. Because they are const, their values are compiled
        /// into any code that references them, so changing one requires rebuilding that code.
        /// </summary>
        public struct ViewSourceItems
        {
            public const string BrickFlash_DeleteRom = "ad16ef2c-f765-4d25-a354-f8f6df27896e";
            public const string BrickFlash_DeviceChoose = "e6d8d783-7dfe-48bc-a796-c0ee3136ecf7";
            public const string BrickFlash_DownloadRom = "e7c13eb1-a52a-4ee0-9b95-2f81715bbcdd";
            public const string BrickFlash_ExtractRom = "705ecd51-d100-4a71-876a-a85bb464a8b7";
            public const string BrickFlash_FailedCommon = "d498ae72-7c9d-406d-b679-52649c53fc1d";
            public const string BrickFlash_FlashRom = "741a4539-5f01-41e9-8431-78f9cc938969";
            public const string BrickFlash_PressFlashButtonTip = "770ba2f2-1198-4326-b16d-38f84631c978";
            public const string BrickFlash_RomChoose = "31bdbbc5-c086-4858-a80a-0b5db60da061";
            public const string BrickFlash_Success = "78141c77-f821-4a8a-a8aa-ce10dd36b485";
        }


    }
}

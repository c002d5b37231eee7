/*
 * Stored user settings: tile image style and whether the periodic agent runs.
 */
namespace NetworkShortcut
{
    public class SettingsInfo
    {
        public TileImgType ImgType;
        public bool IsBackgroundTaskOpened;
    }

    public enum TileImgType
    {
        None,
        Colorful,
        Metro
    }
}

/// <summary>
/// How AssetLoader treats a bundle: never downloaded, or never unloaded once loaded.
/// </summary>
public class AssetConfig
{
    public bool PreventDownload { get; set; }
    public bool DoNotUnload { get; set; }
}

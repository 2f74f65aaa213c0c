using System.Collections.Generic;

/// <summary>
/// One asset bundle of the login's asset list (FirstSync's Assets, by bundle name): its hash,
/// size, the assets it holds, and its config; a bundle without a config is empty and skipped.
/// </summary>
public class AssetInfo
{
    public string Hash { get; set; }
    public int Size { get; set; }
    public List<string> List { get; set; }
    public AssetConfig Config { get; set; }
}

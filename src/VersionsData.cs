using System.Collections.Generic;

/// <summary>
/// Pairs a bundle name with its version number.
/// </summary>
public class PackageVersionData {
	public string packageName;
	public int version;
}

/// <summary>
/// One snapshot of all data versions.
/// </summary>
public class Versions {
    public int versionId;           //the version of all data
	public int packageCount;        //current package count
	public int packageItemVersion;  //the version of package list data
	public int musicVersion;        //the version of the music asset bundle
	public List<PackageVersionData> packageVersions;   //the versions of game package asset bundles
    public List<PackageVersionData> packageDataVersions; //the version of the level package asset bundles
}

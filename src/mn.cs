/*
 * Finds versioned directories in a local store, declares an exported composition part, and defines
 * a name/version package key. FileSystemSearcher maps a VersionedName3 to a root/name/version
 * path. For enumeration it hands the searcher, an optional name and the options to iterator
 * objects through fields before returning them. PluginExports depends on MEF filling its two
 * imports before ContributeTo passes them on. PackageIdentity compares names case-insensitively
 * and versions exactly.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;

internal sealed partial class FileSystemSearcher : ResolverBase3 {
	private LocalStore store;
	public FileSystemSearcher(LocalStore store){
	this.store=store;}
	public IEnumerable<VersionedName3> EnumerateVersions(QueryOptions a){
	// Passes a null name on to the two-argument overload.
	return EnumerateVersions(null,a);}
	public IEnumerable<VersionedName3> EnumerateVersions(string? name,QueryOptions a){
	var b=new FileMatchEnumerator(-2);
	b.aabl=this;
	b.aabk=name;
	b.aabn=a;
	return b;}
	/// <summary>
	/// a is a name-directory path and b an entry path. The entry's last segment must differ from a
	/// fixed string and must parse as a non-negative integer under NumberStyles.None: "12" gives
	/// version 12, while "-1", "+3" and " 7" fail. The name comes from the last segment of a.
	/// </summary>
	private static bool TryParseVersionEntry(string a,string b,out VersionedName3 c){
	var d=Path.GetFileName(b);
	if(d==StringTable4.airm(-661682626)){
		c=default;
		return false;}
	if(!int.TryParse(d,NumberStyles.None,NumberFormatInfo.InvariantInfo,out var e)){
		c=default;
		return false;}
	c=new VersionedName3(Path.GetFileName(a),e);
	return true;}
	private IEnumerable<string> ListEntries(string? path){
	var a=new DirectoryNameEnumerator(-2);
	a.aaby=this;
	a.aabx=path;
	return a;}
	private static bool IsPlaceholderName(string a){
	// Uses the file system's path comparison, so case sensitivity follows that setting.
	return string.Equals(a,StringTable4.airm(-662447780),Talrono.FX.IO.FileSystem.PathComparison);}
	public string ResolvePath(VersionedName3 a){
	// Does the same lookup as FindVersionDirectory, but a missing directory throws instead of
	// returning null.
	return FindVersionDirectory(a)??throw new DirectoryNotFoundException(string.Format(StringTable4.airm(-661682488),a));}
	public string? FindVersionDirectory(VersionedName3 a){
	var b=store.__n897fca2b770ad8d8f5461db9();
	var c=a.GetName();
	var d=a.GetVersion();
	// The version is formatted with the invariant culture, so name "lib" with version 3 gives
	// root/lib/3.
	var dir=Path.Combine(b,c,d.ToString(NumberFormatInfo.InvariantInfo));
	if(!Directory.Exists(dir)){return null;}
	return dir;}
	public LocalStore Source(){
	return store;}
}

internal sealed class PluginExports : CacheItem {
/// <summary>
/// MEF composition fills this field; the null! initializer only silences nullable warnings until
/// then.
/// </summary>
[Import]private IDependencyHost host = null!;
[Import]private IAttributeResolver resolver = null!;
public override string GetName(){
return StringTable4.airm(-662411934);}
public override void ContributeTo(ICesWriter a){
var builder=new CompositionBuilder();
// Passes the writer first, then the host and the resolver, and then makes the finishing call.
builder.ampa(a);
builder.ampa(this.host);
builder.ampa(this.resolver);
builder.bjih();}
}

internal readonly struct PackageIdentity : IEquatable<PackageIdentity> {
	readonly string name;
	readonly string version;
	public PackageIdentity(string a){
	if(a==null){
		throw new ArgumentNullException(StringTable4.airm(-661663962));}
	// Splits at the first slash: "Foo/1.2" gives "Foo" and "1.2", and "a/b/c" gives "a" and "b/c".
	// An empty part on either side is accepted.
	var b=a.IndexOf('/');
	if(b==-1){
		throw new FormatException(StringTable4.airm(-661663949));}
	name=a.Substring(0,b);
	version=a.Substring(b+1);}
	public PackageIdentity(string a,string b){
	if(a==null){
		throw new ArgumentNullException(StringTable4.airm(-661663769));}
	if(b==null){
		throw new ArgumentNullException(StringTable4.airm(-661663748));}
	name=a;
	version=b;}
	public string GetPackageName(){
	return name;}
	public string GetVersion(){
	return version;}
	public static StringComparer GetNameComparer(){
	return StringComparer.OrdinalIgnoreCase;}
	public bool Equals(PackageIdentity other){
	return string.Equals(this.GetPackageName(),other.GetPackageName(),StringComparison.OrdinalIgnoreCase)&&string.Equals(GetVersion(),other.GetVersion(),StringComparison.Ordinal);}
	public override int GetHashCode(){
	// Hashes with the same comparers that Equals uses, so "FOO/1" and "foo/1" are equal and hash
	// alike.
	return HashCode.Combine(GetNameComparer().GetHashCode(GetPackageName()),StringComparer.Ordinal.GetHashCode(GetVersion()));}
	public override bool Equals(object? obj){
	if(obj is PackageIdentity a){
		return a.Equals(this);}
	return false;}
	public static bool operator==(PackageIdentity a,PackageIdentity b){
	return a.Equals(b);}
	public static bool operator!=(PackageIdentity a,PackageIdentity b){
	return!a.Equals(b);}
	public override string ToString(){
	return GetPackageName()+StringTable4.airm(-662219218)+GetVersion();}
}

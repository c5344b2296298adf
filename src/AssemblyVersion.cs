#pragma warning disable 1591
class AssemblyVersion

{
    public const string kCopyright = "Copyright 1974 to current year.  MELNOVO Solutions Limited and its subsidiaries. All rights reserved.";
        public const string kProductName = "ExplorerAddin";
    public const string kDescription = "Database Explorer addin";
    public const string kCompanyName = "MELNOVO Solutions Limited";
        /// <summary>
        /// The file version and the assembly version share their first three parts and differ only
        /// in the fourth.
        /// </summary>
        public const string kFileVersion = "12.1.2.41";
    public const string kAssemblyVersion = "12.1.2.0";
}
#pragma warning restore

/// <summary>
/// Runs one external static call before this type is first used.
/// </summary>
internal class ModuleBootstrap
{
    static ModuleBootstrap() { lCDAsW5mfE1qB1o2W5.nLvrU8AQJDKRRZAB7e.WE8852nD6h(); }
}

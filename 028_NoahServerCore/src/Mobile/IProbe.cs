namespace NoahServerCore.Mobile
{
  /// <summary>
  /// A probe of the mobile services' health that ProbeRunner runs, giving a result of type T.
  /// </summary>
  interface IProbe<T>
  {
    T Run();
  }
}

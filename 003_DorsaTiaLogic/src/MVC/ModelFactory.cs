namespace DorsaTia.Logic.MVC
{
  using System.Diagnostics.CodeAnalysis;

  /// <summary>
  /// Model factory
  /// </summary>
  [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1636:FileHeaderMustShowCopyright", Justification = "Reviewed. Suppression is OK here.")]
  [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors", Justification = "Reviewed. Suppression is OK here.")]
  public delegate IDorsaTiaModel ModelFactory();
}

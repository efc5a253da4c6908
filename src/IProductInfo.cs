/// <summary>
/// Supplies product and company names on top of IAnnotated.
/// </summary>
internal interface IProductInfo : IAnnotated
{
	string GetProductName();

	string GetCompanyName();
}

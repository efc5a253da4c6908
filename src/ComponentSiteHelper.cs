using System.ComponentModel;

/// <summary>
/// Called by the wizard's controls whenever they are given a site. At run time the controls are
/// not sited in a designer (the site is null or not in design mode), so nothing is to be done.
/// </summary>
static class ComponentSiteHelper
{
	public static void ApplySite(ISite site)
	{
		if (site == null || !site.DesignMode)
			return;

		// A designer host keeps its own copy of the component's services; the component only
		// needs its site set, which the caller has already done.
	}
}

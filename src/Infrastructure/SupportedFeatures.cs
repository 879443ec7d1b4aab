/*
 * Exposes feature switches through one lazily created shared instance: compatibility mode is
 * always off, and alarm support depends on the running assembly's version.
 */
using System;
using System.Reflection;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
	internal class SupportedFeatures
	{
		public static SupportedFeatures Instance
		{
			get
			{
				return lazy.Value;
			}
		}

		private SupportedFeatures()
		{
		}

		internal bool SymbolSetCompatibilityMode
		{
			get { return false; }
		}

		internal bool AlarmsAndConditions
		{
			get { return new Version(4, 6, 0, 0).Equals(Assembly.GetExecutingAssembly().GetName().Version); }
		}

		private static readonly Lazy<SupportedFeatures> lazy =
			new Lazy<SupportedFeatures>(() => new SupportedFeatures());
	}
}

using Microsoft.Maui.Controls;

namespace PeltaVex.Infrastructure.Effects
{
	public class BaseEffect : RoutingEffect
	{
		/// <summary>
		/// The effect id is prefixed with "PeltaVex.", so platform registrations must use the same
		/// prefixed name.
		/// </summary>
		public BaseEffect(string name) : base($"PeltaVex.{name}")
		{
		}
	}
}

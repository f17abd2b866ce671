namespace PeltaVex.Infrastructure.Effects
{
	/// <summary>
	/// Resolves to "PeltaVex.SafeAreaMarginEffect". Platform code must register under that id.
	/// </summary>
	public abstract class SafeAreaMarginEffect : BaseEffect
	{
		#region Ctors

		protected SafeAreaMarginEffect() : base(nameof(SafeAreaMarginEffect))
		{
		}

		#endregion
	}
}

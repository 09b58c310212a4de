using System;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>Runs one action now and the other when disposed (the end of a using block).</summary>
	public sealed class GeneralDisposableBlock : IDisposable
	{
		private Action onExit;

		public GeneralDisposableBlock(Action onEnter, Action onExit)
		{
			this.onExit = onExit;
			onEnter();
		}

		public void Dispose()
		{
			onExit?.Invoke();
			onExit = null;
		}
	}
}

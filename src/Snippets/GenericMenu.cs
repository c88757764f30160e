namespace Snippets
{
	/// <summary>
	/// Base of the menus that GenericMenuManager stacks; only the menu on top is updated and drawn.
	/// </summary>
	internal abstract class GenericMenu
	{
		public abstract void Initialize();

		/// <summary>
		/// Called when the menu above this one was closed and this one is on top again.
		/// </summary>
		public virtual void gotFocusFromBack()
		{
		}

		public virtual void Update(TordeNoTime gameTime)
		{
		}

		public virtual void Draw(TordeNoTime gameTime)
		{
		}
	}
}

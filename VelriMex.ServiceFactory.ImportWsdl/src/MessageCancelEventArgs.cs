using System.ComponentModel;

namespace VelriMex.ServiceFactory.ImportWsdl
{
	/// <summary>
	/// Listeners set the inherited Cancel, false by default, to stop the pending operation.
	/// </summary>
	public class MessageCancelEventArgs : CancelEventArgs
	{
		#region Fields
		/// <summary>
		/// Set only in the constructor; null is kept as given.
		/// </summary>
		private string message;
		#endregion

		#region Constructor
		/// <summary>
		/// Inicializa una nueva instancia de la clase <see cref="MessageCancelEventArgs"/>.
		/// </summary>
		/// <param name="message">Mensaje asociado al evento</param>
		public MessageCancelEventArgs(string message)
		{
			this.message = message;
		}
		#endregion

		#region Properties
		public string Message
		{
			get { return this.message; }
		}
		#endregion
	}
}

/*
 * A progress bar with a percentage label and an info line. Its properties read and write the
 * controls through their dispatcher with a synchronous Invoke, so they can be used from the
 * download thread.
 */
using System.Globalization;

namespace MelnoDex.Update
{
	public delegate object GetControlPropertyValue();

	public delegate void UpdatePercentsDelegate(double percents);

	public delegate void UpdateAdditionalInfoDelegate(string additionalInfo);

	/// <summary>
	/// Interaction logic for ProgressPercentBox.xaml
	/// </summary>
	public partial class ProgressPercentBox
	{
		public ProgressPercentBox()
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Информация о процентах заполнения
		/// </summary>
		public double Percents
		{
			// Invoke blocks the caller until the control's thread has returned or applied the
			// value.
			get { return (double)progressBar.Dispatcher.Invoke(new GetControlPropertyValue(GetPercents)); }
			set { progressBar.Dispatcher.Invoke(new UpdatePercentsDelegate(UpdatePercents), value); }
		}
		
		public string AdditionalInfo
		{
			get { return (string)progressBar.Dispatcher.Invoke(new GetControlPropertyValue(GetAdditionalInfo)); }
			set { lblAdditionalInfo.Dispatcher.Invoke(new UpdateAdditionalInfoDelegate(UpdateAdditionalInfo), value); }
		}

		#endregion

		#region Methods
		private void UpdatePercents(double percents)
		{
			progressBar.Value = percents;
			// The "#" format rounds to a whole number, e.g. 41.6 shows "42", and it shows nothing
			// at all for 0.
			lblPercens.Text = percents.ToString("#", CultureInfo.InvariantCulture);
		}
		private object GetPercents()
		{
			return progressBar.Value;
		}
		#endregion

		private object GetAdditionalInfo()
		{
			return lblAdditionalInfo.Text;
		}

		private void UpdateAdditionalInfo(string additionalInfo)
		{
			lblAdditionalInfo.Text = additionalInfo;
		}
	}
}

namespace Callback
{
	/// <summary>
	/// For callback implementation. Client of component should implement interface to use all possibilities of component.
	/// </summary>
	public interface IProgressCallback
	{
		//properties for control
		int UploadCount{get; set;}

		//set new value
		void SetCurrentMinMax(int iMin, int iMax);
		/// <summary>
		/// The total bar follows the same pattern as the current bar, covering the whole batch
		/// rather than the current item.
		/// </summary>
		void SetTotalMinMax(int iMin, int iMax);
		
		void SetCurrentValue(int iValue);
		void SetTotalValue(int iValue);

		void SetCurrentText(string sText);
		void SetTotalText(string sText);
		
		/// <summary>
		/// Shows the one-based item number against the total count.
		/// </summary>
		void SetTitleCount(int _number, int _total);
		
		//increments
		void IncrementCurrentProgress(int iProgressIncr);
		/// <summary>
		/// Adds to the current value of the total bar.
		/// </summary>
		void IncrementTotalProgress(int iProgressIncr);

		//actions
		void End();
	}
}

using System.ComponentModel;
using DocumentCapture;
namespace DocumentCaptureCore
{
    /// <summary>
    /// Specifies the interface to the callback object used when executing a 
    /// Project, that is used to notify the client of the progress of the
    /// operation.
    /// </summary>
    public interface IProjectProgressCallback
    {
        /// <summary>
        /// Gets the ProgressChanged event handler that sets the value of the
        /// Progress bar to the supplied value.
        /// </summary>
        ProgressChangedEventHandler SaveProgressChangedEvent { get; }

        /// <summary>
        /// Gets the ProgressChanged event handler that sets the value of the
        /// Progress bar to the supplied value.
        /// </summary>
        ProgressChangedEventHandler ActionProgressChangedEvent { get; }

        /// <summary>
        /// Gets the ProgressChanged event handler that sets the value of the
        /// prefilter progress bar to the supplied value.
        /// </summary>
        ProgressChangedEventHandler PrefilterProgressChangedEvent { get; }

        /// <summary>
        /// Gets confirmation UI.
        /// </summary>
        IRecognitionResultWindow ConfirmationUI { get; } 
    }
}

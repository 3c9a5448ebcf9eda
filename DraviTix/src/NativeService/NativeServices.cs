using System.Threading.Tasks;

namespace DraviTix.NativeService
{
    /// <summary>
    /// Ends the app (the platform head implements it).
    /// </summary>
    public interface IExitService
    {
        void ExitApp();
    }

    /// <summary>
    /// Shows a platform toast (the platform head implements it).
    /// </summary>
    public interface IToast
    {
        void ShortShow(string message);
        void LongShow(string message);
    }

    /// <summary>
    /// Sends and checks the SMS verification code of a phone number (the platform head implements it).
    /// </summary>
    public interface IAccountService
    {
        Task<bool> SendOtpCodeAsync(string phoneNumber);
        Task<bool> VerifyOtpCodeAsync(string code);
    }
}

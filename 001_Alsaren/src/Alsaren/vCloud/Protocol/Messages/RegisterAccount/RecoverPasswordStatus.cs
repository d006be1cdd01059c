namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// The states of a password recovery (by verify code or by secret question), as its pages
    /// check, show and colour them by name.
    /// </summary>
    public enum RecoverPasswordStatus
    {
        Unknown,
        OK,
        Success,
        SendVerifyCode,
        SendVerifyCodeFail,
        VerifyCodeInvalid,
        VerifyResetCodeSucess,
        VerifyResetCodeFail,
        VerifyResetCodeInvalid,
        VerifyResetCodeTimeout,
        UpdateSucess,
        UpdateFail,
        AccountNotExists,
        MissAccount,
        WrongAccount,
        MissAuthCode,
        WrongAuthCode,
        AuthCodeInvalid,
        AuthCodeTimeout,
        MissVerifyCode,
        MissPassword,
        MissPasswordAgain,
        PasswordNotEqual,
        PasswordIllegal,
        RegistPasswordErrorCheck,
        RecoverPasswordSameCity,
        CanNotChangePasswordToDefaultOne,
    }
}

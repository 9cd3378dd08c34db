/*
 * Exception for a failed digital-signature check, carrying the verification result. The two
 * constructors taking only a result, with or without an inner exception, build the message "The
 * digital signature is invalid (result)" and chain to the matching message-taking constructor,
 * which stores the result. The parameterless constructor leaves the result at its type's default
 * value.
 */
using System;
using ZenvoTro.Core.Security;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class SignatureVerificationException : Exception
    {
        public SignatureVerificationResult SignatureVerificationResult { get; }

        /// <summary>
        /// The chained constructor has already stored this value, so the assignment below writes
        /// the same result again.
        /// </summary>
        public SignatureVerificationException(SignatureVerificationResult signatureVerificationResult) : this($"The digital signature is invalid ({signatureVerificationResult})", signatureVerificationResult)
        {
            SignatureVerificationResult = signatureVerificationResult;
        }

        public SignatureVerificationException(Exception inner, SignatureVerificationResult signatureVerificationResult) : this($"The digital signature is invalid ({signatureVerificationResult})", inner, signatureVerificationResult)
        {
            SignatureVerificationResult = signatureVerificationResult;
        }

        public SignatureVerificationException(string message, SignatureVerificationResult signatureVerificationResult) : base(message)
        {
            SignatureVerificationResult = signatureVerificationResult;
        }

        public SignatureVerificationException(string message, Exception inner, SignatureVerificationResult signatureVerificationResult) : base(message, inner)
        {
            SignatureVerificationResult = signatureVerificationResult;
        }

        /// <summary>
        /// No message is given, so the base Exception default message applies.
        /// </summary>
        public SignatureVerificationException()
        {
        }
    }
}

/*
 * Wraps a native result: it copies the code and, when a message pointer is present, copies the
 * text into a managed string. It keeps the native pointer so that Dispose can return it with
 * liquid_string_free. A panic code makes the constructor throw a LiquidException that carries this
 * instance. ToString joins a readable code name with the message.
 */
using System;

namespace Liquid
{
    public class Result : IDisposable
    {
        public LiquidFFI.liquid_result_code_t Code { get; }
        public bool IsOk => Code == LiquidFFI.liquid_result_code_t.LiquidResultSuccess;
        public String Message { get; } = "";
        private unsafe sbyte* OwnedMsg { get; }
        public unsafe Result(LiquidFFI.liquid_result_t result)
        {
            Code = result.code;
            // A null message leaves Message as the empty string and OwnedMsg null, so Dispose
            // frees nothing.
            if ((IntPtr)result.msg != IntPtr.Zero)
            {
                OwnedMsg = result.msg;
                Message = new String(OwnedMsg);
            }
            // The throw comes after Message is filled, so the exception's Result already has the
            // native text.
            if (Code == LiquidFFI.liquid_result_code_t.LiquidResultRustPanicError)
            {
                throw new LiquidException("Rust Liquid has panicked", this);
            }
        }

        public override string ToString()
        {
            // Example: InvalidArgument with message "bad" gives "Invalid Argument: bad"; an empty
            // message gives only the name.
            return CodeToString(Code) + (Message != "" ? ": " + Message : "");
        }

        /// <summary>
        /// Codes without a case fall back to the enum member's own ToString.
        /// </summary>
        private static string CodeToString(LiquidFFI.liquid_result_code_t code) =>
            code switch
            {
                LiquidFFI.liquid_result_code_t.LiquidResultSuccess => "Success",
                LiquidFFI.liquid_result_code_t.LiquidResultUnexpectedError => "Unexpected Error",
                LiquidFFI.liquid_result_code_t.LiquidResultInvalidArgument => "Invalid Argument",
                LiquidFFI.liquid_result_code_t.LiquidResultRustPanicError => "Rust Panic",
                _ => code.ToString()
            };

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        /// <summary>
        /// Frees the native string at most once, guarded by disposed. It also runs from the
        /// finalizer, since the string is native memory the GC cannot reclaim.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposed) return;
            if ((IntPtr)OwnedMsg != IntPtr.Zero)
            {
                LiquidFFI.Methods.liquid_string_free(OwnedMsg);
            }
            disposed = true;
        }

        ~Result()
        {
            Dispose(false);
        }
    }
}

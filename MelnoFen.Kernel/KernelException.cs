using System;

namespace MelnoFen.Kernel
{
    /// <summary> Wird ausgelöst, wenn der Kernel eine Anforderung eines Plugins nicht erfüllen kann. </summary>
    public class KernelException : Exception
    {
        public KernelException(string message) : base(message)
        {
        }
    }
}

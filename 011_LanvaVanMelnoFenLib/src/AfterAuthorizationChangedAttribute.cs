namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Methode, die aufgerufen wird, jedes Mal, wenn die Autorisierung geändert wird.
    /// </summary>
    /// <remarks>
    /// Methode muss <see langword="static"/> und unter interner Logik <see langword="internal"/> oder oberer Logik <see langword="public"/> "sein".
    /// </remarks>
    public class AfterAuthorizationChangedAttribute : PathAttribute
    {
        /// <summary>
        /// The path passed here identifies which authorization change triggers the marked method.
        /// </summary>
        public AfterAuthorizationChangedAttribute(string path) : base(path)
        {
        }
    }
}

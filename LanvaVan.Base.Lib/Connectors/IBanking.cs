namespace LanvaVan.Connectors.Lib
{
    /// <summary> Der Zugang zu einer Bank über FinTS, auf den sich Bankverbindungen beziehen. </summary>
    public interface IBanking
    {
    }
}

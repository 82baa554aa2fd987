namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// An influence value with its trend; the initial trend and value are kept apart from the
    /// current ones.
    /// </summary>
    public class InfluenceTrend<TTrend, TValue> : IInfluence<TValue>
    {
        public InfluenceTrend(TTrend trend, TValue influenceValue) : this(trend, influenceValue, influenceValue)
        {
        }

        public InfluenceTrend(TTrend trend, TValue influenceValue, TValue influenceValueInit)
        {
            this.Trend = trend;
            this.TrendInit = trend;
            this.InfluenceValue = influenceValue;
            this.InfluenceValueInit = influenceValueInit;
        }

        public TValue InfluenceValue { get; set; }

        public TValue InfluenceValueInit { get; private set; }

        public TTrend Trend { get; set; }

        public TTrend TrendInit { get; private set; }
    }
}

namespace DaldeVia
{
    /// <summary>
    /// FX の通貨ペア。1 から始めるので、既定の RateItem (0) とも CFD 銘柄とも値が重ならない。
    /// </summary>
    /// <remarks>
    /// 宣言順が選択メニューと flag 画像の行の順になる。
    /// </remarks>
    public enum FxRateItem
    {
        USDJPY = 1,
        EURJPY,
        GBPJPY,
        AUDJPY,
        NZDJPY,
        CADJPY,
        CHFJPY,
        ZARJPY,
        EURUSD,
        GBPUSD,
        AUDUSD,
        NZDUSD,
    }

    /// <summary>
    /// CFD 銘柄。名前は "CFDITEM_" + 名前のリソースで表示される。値は FX の通貨ペアと重ならない。
    /// </summary>
    public enum CfdRateItem
    {
        JP225 = 101,
        US30,
        DE40,
        GOLD,
        CL,
    }
}

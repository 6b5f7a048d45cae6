// The store the build sells through; sent as a number in REST bodies (GOOGLE_PLAY=0, BAZAAR=1, MYKET=2).
public enum MarketType
{
    GOOGLE_PLAY,
    BAZAAR,
    MYKET
}

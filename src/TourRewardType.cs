// Kind of a tournament roadmap reward, sent by the server as a number (Star=0, Medal=1, Card=2).
public enum TourRewardType
{
    Star,
    Medal,
    Card
}

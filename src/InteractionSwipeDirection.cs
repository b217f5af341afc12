// Swipe directions as angles in degrees; ANY accepts every angle.
public enum InteractionSwipeDirection
{
    ANY = -1,
    RIGHT = 0,
    UP = 90,
    LEFT = 180,
    DOWN = 270,
}

// ***********************************  XPROMO MORE GAMES  *********************************** //

// "More games" button: FreemiumManager names the type; nothing in the game creates one.

public class XpromoMoreGames : XpromoDemo
{
}

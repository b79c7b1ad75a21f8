/*
 * Names thirteen actor kinds; with no explicit values, members number from zero in declaration
 * order.
 */
namespace Skylight.Runtime {
    public enum ActorClass {
        Torino,
        Ball,
        BallBig,
        Bird,
        BirdRight,
        DarkHole,
        Dosun,
        DosunBig,
        Toge,
        Ufo,
        Egg,
        Star100,
        Star300,
    }
}

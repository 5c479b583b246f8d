/*
 * Bus speeds; discovery sends Unknown and returns it when none arrives.
 */
namespace DORNEVAN.Transport.Can.CanProg.Internal;

enum CanSpeed
{
    Kb1000,
    Kb800,
    Kb500,
    Kb250,
    Kb125,
    Kb100,
    Kb83dot3,
    Kb62dot5,
    Kb50,
    Kb33dot3,
    Unknown
}

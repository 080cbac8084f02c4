/*
 * Two state kinds for the state machine helper, OR and AND.
 */
namespace FSMHelper
{
    public enum FSMStateType
    {
        Type_OR,
        Type_AND
    }
}

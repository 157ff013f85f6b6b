/*
 * Kinds of activation action, numbered from 0 in declaration order; New is the default value.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace TorroRex.Entities.Enums
{
    public enum ActivationActionType
    {
        New,
        SimSwap,
        Portability,
        SimReplacement,
        ActivateFor18plusNec,
        AddLines
    }
}

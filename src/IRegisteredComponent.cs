/*
 * Implementers report a Type through GetRegisteredComponentBaseClassType.
 */
using System;
using UnityEngine;

public interface IRegisteredComponent
{
    Type GetRegisteredComponentBaseClassType();
}

/*
 * Extension helpers that copy a component by reflection. GetCopyOf writes every property with a
 * setter and every field declared on the target's runtime type, reading the values from another
 * component of exactly that type. AddComponent adds a new T to a GameObject and fills it the same
 * way. Because of DeclaredOnly, inherited members are not copied.
 */
using System;
using System.Reflection;
using UnityEngine;
using BindingFlags = System.Reflection.BindingFlags;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public static class ComponentUtil
    {
        public static T GetCopyOf<T>( this Component pComp, T pOther ) where T : Component
        {
            Type type = pComp.GetType( );
            if ( type != pOther.GetType( ) ) return default(T); // type mis-match

            const BindingFlags FLAGS = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo[] pinfos    = type.GetProperties( FLAGS );

            for ( var i = 0; i < pinfos.Length; i++ )
            {
                var pinfo = pinfos[i];
                if ( pinfo.CanWrite )
                {
                    // Exceptions from any getter or setter are swallowed, so the remaining
                    // properties are still copied.
                    try
                    {
                        pinfo.SetValue( pComp, pinfo.GetValue( pOther, null ), null );
                    }
                    catch
                    {
                    } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
                }
            }

            FieldInfo[] finfos = type.GetFields( FLAGS );
            for ( int i = 0; i < finfos.Length; i++ )
            {
                finfos[i].SetValue( pComp, finfos[i].GetValue( pOther ) );
            }
            return pComp as T;
        }

        public static T AddComponent<T>( this GameObject pGameObject, T pToAdd ) where T : Component
        {
            return pGameObject.AddComponent<T>( ).GetCopyOf( pToAdd );
        }
    }
}

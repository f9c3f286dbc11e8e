/*
 * Keeps reusable instances of T on a stack filled up front; Pick pops one and creates a new
 * instance when the stack is empty, and Return pushes any object back without checking where it
 * came from.
 */
using System.Collections.Generic;

namespace LineWars.Controller
{
    public class Pool<T> where T : new()
    {
        public readonly Stack<T> Stack;

        public Pool(int size)
        {
            Stack = new Stack<T>(size);
            for (int i = 0; i < size; i++)
            {
                Stack.Push(new T());
            }
        }

        public T Pick()
        {
            if (Stack.Count > 0)
            {
                return Stack.Pop();
            }

            Stack.Push(new T());
            return Pick();
        }

        public void Return(T o)
        {
            Stack.Push(o);
        }
    }
}

public delegate void ActionCallback();

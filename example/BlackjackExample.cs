public static class BlackjackExample { public static void Run() { } }

public static class SlotsExample { public static void Run() { } }

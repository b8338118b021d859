/*
 * Sets up the process-wide password helper: Init builds a cSecurePassword from FFH, loads FFK into
 * it through SetRsaKey and stores it as cSecurePassword.Instance. Code that reads that static
 * instance relies on Init having run first, and calling Init again replaces the stored instance.
 */
using LORDALIX.Security;

namespace LORDALIX.FASD.Security
{
    public static class FasdSecurity 
    {
        public static readonly string FFH = "F4SD-Cockpit:JMhCW7eNfFT47W5O1paj";
        /// <summary>
        /// Key text that Init hands to SetRsaKey; this class only passes it on and never parses it.
        /// </summary>
        public static readonly string FFK = "RVC8qPMcSYJwAtp9j0EjlKvCKCBXm+d7rrZIUU/rlsgkn8l6MjSJ+f0vOH2uwA3mMKoy+6X+CLmSyGKvKdt27xrxQg+EE5d9npqV1DepnIOueWvOtIgzUO2/pdTWQ65m5HeLHc037Qq7+Fve9Ak8JW2ByrLsLi8gt/xFCdy3hFQgblSm1+UoIgXgtWtBlNY9A+QZN8GjGvByjMaw36SqxLhhDVIWwVpJLGtWIgIf/XZOnM6Ug8+LnfI71tLVfvaEue65JN/O8Lop28QoTVkucrYCPijEPja0Pn8FNB+P08Q1RplFCsYLhBJrUxPLNsG8PMizAdWZ+XGlrjBlzyFV+8LZEm4xOj54yv2GMZlMgIhZ8dD0Fi3V5iqQdQDbxkBRqmoT9i4yFjfoTalc67wn6xEEBZqlsX0cLl08wlIoMgGcEXKbYIpGKRDavtZSafLm32eTBFLm19XfEfvEug0aFQXoLKM/q8HT+nJ5dBhYHPIEAjVhj8EqDB0p01JDXjNhX9FubDBwMnie+N4AIBXesFctmKOd+Q2t68vbBGNHv42/Id+1KCKt0Dm9tujY9jcFrKV/YAHYL+3rQ+j4woTbQvQhxMgBS5y+9fQlxO6BoXZR+LlvaVVARLMbf5vgTL4A1ArDaR9M9+CL24ZadSHYf+XaogzXvDLxRjgLfI9pAaY4lGnR1oZArHNqwV9EYK05TIrMUbwiQgsGEhHzyKffu2NVHogfNH+b4emYhe46sC1o9XgbYbfA6C3TS4wq/lQFQK0kxEELVW2g+O/QJY+hdWC+MWuPpYnggfoXpf/GlXIfz0FrntBxW9lP5pPyXXa/anTt3VGsvrOjzIrM7YcT2JZQs16ftr8qGODJBmDIWxSWF91yeexEtYb5fqAZW39yhmkF7uj1n0bb50jZxMLCF3Hf4j2JlNyzdGY9umNmimJ0J3GdYFeJrp9s6TUqtjv2dUb6Y/Y11hFZIN7vYuJE/l5KWpCiYNlmzAvhD71lGHQ6tY4shPbhjb86qArZoN83Nb82QaWPM+v6YyqTCiONk//C8YTi14pba9x2sRjI6ueij95kXKq6RKqe8BvftP23hY/qru1208IN5RwSVDdyY5x4Otg0qxR+haj3ysZYT9WIZnhLaKTtk4mv8xICJd7wUPB1ukr6N5PxoWEtwwIp0V6mHDWRYn2XZJENg0zBXS30aVfjEqhZrQfUuFA6UeKr1Sqacmf6twWS2eq5FHEvERlKd2E/L8HWprWMuUMXBgiZkQ1KhMeC3jwNTggt0XhMxIPgQO1gkDqEJBPfvI5QrW6/GvjOeLZUJRqEWwia+rpOfrfdRioo4os+Rf7duGVf/Deqzp50H2HLjRhiObP0K9gOi7ckBZ4lEP9INEZXrelmlcW1NqftT9jcGqng3aeX0hGkEH97sRl5wGcIewI/9DtBY4aMIynuRR5h/UM6EBRx2G4j5d8TX6qbiMx198gR9yKqYE6NcPemoreFTIC72JW806p1x2ek13YE1ZhD3/lUHGjHyeCm6dSj82DYQVlU0gtLMk1Gjm8azcIlYwVea9/T6ZKntf/fR9QkPHaFrSjXDleOtS4Yl/Z9hpG7sVHR";
        
        public static void Init()
        {
            var _oSecurePw = new cSecurePassword(FFH);
            // The key is set on the local object before it is published, so Instance is never
            // assigned an object that lacks this key.
            _oSecurePw.SetRsaKey(FFK, null, false);
            // Overwrites any instance stored earlier, so every later use of
            // cSecurePassword.Instance gets this object.
            cSecurePassword.Instance = _oSecurePw;
        }
    }
}

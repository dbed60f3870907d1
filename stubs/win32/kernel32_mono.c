/*
 * Stand-in (README.md, stubs/win32) helper for kernel32's CreateFile under Mono: Mono's FileStream
 * takes only handles that Mono itself opened, not a bare file descriptor, so a path that is not a
 * mailslot (an LPT port name such as "LPT1:") is opened for writing through Mono's own file
 * opening (System.IO.MonoIO.Open), found in the running process. Returns -2 outside Mono.
 */
#include <dlfcn.h>
#include <stdint.h>

typedef void *(*mono_fn)();

intptr_t MonoFileHandle(const char *path)
{
    mono_fn corlib = (mono_fn)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    mono_fn desc_new = (mono_fn)dlsym(RTLD_DEFAULT, "mono_method_desc_new");
    mono_fn search = (mono_fn)dlsym(RTLD_DEFAULT, "mono_method_desc_search_in_image");
    mono_fn domain = (mono_fn)dlsym(RTLD_DEFAULT, "mono_domain_get");
    mono_fn string_new = (mono_fn)dlsym(RTLD_DEFAULT, "mono_string_new");
    mono_fn invoke = (mono_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    mono_fn unbox = (mono_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
    int mode = 4 /* OpenOrCreate */, access = 2 /* Write */, share = 3 /* ReadWrite */, options = 0, error = 0;
    void *method, *args[6], *exception = 0, *result;

    if (!corlib || !desc_new || !search || !domain || !string_new || !invoke || !unbox)
        return -2;
    method = search(desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1), corlib());
    if (!method)
        return -2;
    args[0] = string_new(domain(), path);
    args[1] = &mode;
    args[2] = &access;
    args[3] = &share;
    args[4] = &options;
    args[5] = &error;
    result = invoke(method, 0, args, &exception);
    return exception || !result ? -1 : *(intptr_t *)unbox(result);
}

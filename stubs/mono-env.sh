# Sourced by ./start and ./test: the environment the add-in's programs run in under Mono.
# - stubs/ on PATH: the xdg-open stand-in that opens files and addresses;
# - stubs/MonoShellExecute: Mono 6.8 finds xdg-open but never runs it; this profiler module hands
#   Process.Start's files and addresses to it (built here with gcc when missing or out of date);
# - MONO_IOMAP=all: paths written with backslashes stay as they are.
root="${root:-$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)}"
shellexecute="$root/stubs/MonoShellExecute/bin/libmono-profiler-shellexecute.so"
if [ ! -f "$shellexecute" ] || [ "$root/stubs/MonoShellExecute/shellexecute.c" -nt "$shellexecute" ]; then
  mkdir -p "$root/stubs/MonoShellExecute/bin"
  gcc -shared -fPIC -O2 -o "$shellexecute" "$root/stubs/MonoShellExecute/shellexecute.c"
fi
export LD_LIBRARY_PATH="$root/stubs/MonoShellExecute/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_ENV_OPTIONS="--profile=shellexecute${MONO_ENV_OPTIONS:+ $MONO_ENV_OPTIONS}"
export PATH="$root/stubs:$PATH"
export MONO_IOMAP=all

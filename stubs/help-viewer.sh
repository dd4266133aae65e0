#!/bin/sh
# Stand-in for the help viewer, a host program that is not here. Mono's Help.ShowHelp runs $MONO_HELP_VIEWER
# with the request "<help file>::<topic>"; this one only says what it was asked to show, on standard output
# and, where HELP_VIEWER_LOG names a file, in that file.
echo "help viewer: $*"
if [ -n "${HELP_VIEWER_LOG:-}" ]; then
  echo "$*" >> "$HELP_VIEWER_LOG"
fi

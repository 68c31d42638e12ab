#!/bin/bash
# Starts the game: the AppWarp stand-in server, unless one already answers at WARP_SERVER, and the
# host example, which reads typed commands on standard input. Arguments go to the host.
cd "$(dirname "$0")"
dotnet build host/Host.csproj -nologo -v q > /dev/null || exit 1
HOST=host/bin/Debug/net10.0/Host.dll
addr=${WARP_SERVER:-127.0.0.1:12346}
if ! (exec 3<>"/dev/tcp/${addr%:*}/${addr##*:}") 2> /dev/null; then
	dotnet $HOST server &
	server=$!
	trap 'kill $server' EXIT
	sleep 1
fi
dotnet $HOST "$@"
